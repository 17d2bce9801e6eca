namespace DecadeEliteControllerLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the controller component: the class's dispatch interface and its
    /// event interface in one type. Creating it with new makes the runtime create
    /// DecadeEliteControllerClass, which the CoClass attribute names.
    /// </summary>
    [Guid("BA903388-C2E2-4CD5-9892-252816D9DF5C")]
    [CoClass(typeof(DecadeEliteControllerClass))]
    [ComImport()]
    public interface DecadeEliteController : IDecadeEliteController, IDecadeEliteControllerEvents_Event
    {
    }
}
