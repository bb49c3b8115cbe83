/*
 * Carries a job's identity and group together with its trigger's identity, group and current
 * state, all as plain strings.
 */
namespace IxveTec.DTO
{
    internal class DispatchStatusDTO
    {
        public string JobId { get; set; }
        public string JobName { get; set; }
        public string JobGroup { get; set; }
        public string TriggerId { get; set; }
        public string TriggerName { get; set; }
        public string TriggerGroup { get; set; }
        public string TriggerStatus { get; set; }
        
    }
}
