namespace TelviDor.Modules.Loyalty.Domain
{
}
