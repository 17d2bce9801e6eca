namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// Interface values as stored in CmConfigInfoBase.m_uiInterface.
    /// </summary>
    public enum eCmInterface
    {
        ciRS232 = 1
    }
}
