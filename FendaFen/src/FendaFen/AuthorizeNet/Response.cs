/*
 * Carries a transaction outcome: a success flag, the response, sub and reason codes with their
 * text, several verification results, an optional card balance and a high-risk flag.
 */
namespace FendaFen.AuthorizeNet
{
    public class Response
    {
        public bool Success { get; set; }
        public ResponseCode ResponseCode { get; set; }
        public string ResponseSubCode { get; set; }
        public string ResponseReasonCode { get; set; }
        public string ResponseReasonText { get; set; }
        public string AvsResponse { get; set; }
        public string CardCodeResponse { get; set; }
        public string CardholderAuthenticationVerificationResponse { get; set; }
        public decimal? BalanceOnCard { get; set; }
        public bool HighRiskResponse { get; set; }
    }
}
