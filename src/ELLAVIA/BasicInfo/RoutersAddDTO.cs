/*
 * Plain data holder pairing a position code and child position code with row, column and layer
 * strings.
 */
namespace ELLAVIA.BasicInfo
{
    public class RoutersAddDTO
    {
        public string PositionCode { get; set; }
        public string ChildPositionCode { get; set; }
        public string SCRow { get; set; }
        public string SCColumn { get; set; }
        public string SCLayer { get; set; }
    }
}
