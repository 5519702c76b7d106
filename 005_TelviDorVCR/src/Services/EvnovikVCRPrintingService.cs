/*
 * Declares two enums numbered implicitly from zero, so each first member is the default value.
 */
using TelviDor.VCR.Models;

namespace TelviDor.VCR.Services
{
    public enum EvnovikVCRCardType
    {
        None,
        Coorpote,
        Private
    }

    public enum EvnovikVCRSalePaymentType
    {
        Unknown,
        Cash,
        Card
    }
}
