namespace DesktopManager.Tree.Nodes.Interfaces
{
    /// <summary>
    /// Represents a node which is a Receiver
    /// </summary>
    public interface IReceiver
    {
        /// <summary>
        /// Takes the node dropped or handed to this one; the caller passes it untyped.
        /// </summary>
        void Receive(object i_RecievedNode);
    }

}
