/*
 * Response classifications; OK is the zero value, so an unassigned ResponseType field reads as OK.
 */
namespace AlviVan.Services.Models
{
    public enum ResponseType
    {
        OK,
        Unauthorized,
        InternetUnreachable,
        BackendUnreachable,
        RetryLater,
        TokenUsed,
        Exception,
        UnExpectedResponse
    }
}
