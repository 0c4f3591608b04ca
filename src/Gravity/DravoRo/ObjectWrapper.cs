namespace Gravity.DravoRo
{
    /// <summary>
    /// Box for the value an admin RPC passes to the server method it names.
    /// </summary>
    public class ObjectWrapper
    {
        public object obj;
    }
}
