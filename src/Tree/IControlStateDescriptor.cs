namespace DesktopManager.Tree
{
    /// <summary>
    /// Represent an object with state to describe it's busy-ness
    /// </summary>
    public interface IControlStateDescriptor
    {
        /// <summary>
        /// Lets callers avoid starting work while this object is still busy.
        /// </summary>
        bool IsBusy { get; }
    }
}
