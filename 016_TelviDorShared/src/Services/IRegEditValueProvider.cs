/*
 * Declares the machine-settings contract with no implementation: two role flags are read as
 * properties, and everything else goes through Get and Set methods. Server and client versions are
 * read as build versions but written as patch versions, and only the activation cipher and the
 * recommended client build have both a getter and a setter.
 */
namespace TelviDor.Shared.Services
{
    /// <summary>
    /// Settings of this machine: licence keys, organisation data, versions and the role flags.
    /// </summary>
    public interface IRegEditValueProvider
    {
        bool IsCallCenter { get; }
        bool IsFoodPoint { get; }
        string GetUniqueServerKeyValue();
        string GetUniqueClientKeyValue();
        string GetOrganizationCode();
        string GetDealerCode();
        string GetServerActivationCipher();
        void SetServerActivationCipher(string cipher);
        string GetServerBuildVersion();
        void SetServerPatchVersion(string version);
        string GetClientBuildVersion();
        void SetClientPatchVersion(string version);
        string GetRecommenedClientBuildVersion();
        void SetRecommenedClientBuildVersion(string version);
        string GetApplicationSynchronizationType();
        void SetOrganizationType(string type);
        string GetCallCenterUrl();
        string GetUpdateServerApi();
    }
}
