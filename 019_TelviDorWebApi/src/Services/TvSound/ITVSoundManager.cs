/*
 * Declares saving sound bytes, which yields a string, and deleting a sound by its path.
 */
namespace TelviDor.WebApi.Services.TvSound
{
    public interface ITVSoundManager
    {
        void DeleteSound(string soundPath);
        string SaveSound(byte[] soundBytes);
    }
}
