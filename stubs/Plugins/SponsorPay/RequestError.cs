// Stands in for the SponsorPay plugin's RequestError: the error of a failed coins request.
namespace SponsorPay
{
    public class RequestError
    {
    }
}
