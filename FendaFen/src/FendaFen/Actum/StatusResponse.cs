/*
 * Holds the billing and origination state that Gateway.GetStatus reads from a reply.
 */
namespace FendaFen.Actum
{
    public class StatusResponse
    {
        public BillingStatus BillingStatus { get; set; }
        public OriginationStatus OriginationStatus { get; set; }
        public string Message { get; set; } = "";
    }
}
