// TelviDor.WPF/Controls/Tab/TabPersistBehavior.cs
namespace TelviDor.WPF.Controls
{
    /// <summary>
    /// Defines the persistence behavior for tabs.
    /// Determines whether closed documents remain "live" or are destroyed.
    /// </summary>
    public enum TabPersistBehavior
    {
        /// <summary>
        /// No persistence - tabs are destroyed when closed immediately.
        /// This is the standard tab behavior.
        /// </summary>
        None,
        
        /// <summary>
        /// Persist all tabs - closed documents remain live indefinitely.
        /// </summary>
        All,
        
        /// <summary>
        /// Time-based persistence - tabs remain live for a specified duration after being closed.
        /// </summary>
        Timed
    }
}
