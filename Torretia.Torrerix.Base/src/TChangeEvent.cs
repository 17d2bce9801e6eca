namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Marks that a value (e.g. a digital event) was changed by the user.
    /// </summary>
    public class TChangeEvent
    {
        private bool m_bChanged = false;

        public void Set()
        {
            m_bChanged = true;
        }
    }
}
