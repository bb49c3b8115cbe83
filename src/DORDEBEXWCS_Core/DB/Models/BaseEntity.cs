/*
 * Audit columns shared by entities. The dates are nullable, so they can stay null when unset.
 */
namespace DORDEBEXWCS_Core.DB.Models
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public class BaseEntity
    {
        public DateTime? CreateDate { get; set; }

        public string Creater { get; set; }

        public DateTime? ModifyDate { get; set; }

        public string Modifier { get; set; }
    }
}
