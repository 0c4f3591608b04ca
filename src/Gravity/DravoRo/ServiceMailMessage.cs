/*
 * Holds free-text content and a contact string, sent with WriteObject by SendServiceMail.
 */
namespace Gravity.DravoRo
{
    public class ServiceMailMessage
    {
        public string content;
        public string contact;
    }
}
