/*
 * Cancel request with a comment, an internal order id and an online order id.
 * ExternalCanceledRequest adds nothing and only gives the type a second name.
 */
namespace Telvidor.Application.Contract.Models
{
    public class YandexCancelRequest
    {
        public string CancelComment
        {
            get;
            set;
        }

        public int OrderId
        {
            get;
            set;
        }

        public int OnlineOrderId
        {
            get;
            set;
        }
    }

    public class ExternalCanceledRequest : YandexCancelRequest
    {

    }
}
