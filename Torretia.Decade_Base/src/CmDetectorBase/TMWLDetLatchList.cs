namespace Torretia.CmDetectorBase
{
  /// <summary>
  /// 	Detector latch list
  /// </summary>
  public class TMWLDetLatchList : Torretia.Torrerix.Base.TDevLatchList
  {
    #region Methods

    /// <summary>
    /// 	Constructor
    /// </summary>
    /// <param name="iMaxOfChannels">	Number of data channels </param>
    public TMWLDetLatchList(int iMaxOfChannels, int iMaxOfEvents) : base(iMaxOfChannels, iMaxOfEvents)
    {
    }

    #endregion Methods
  }  // TMWLDetLatchList
} // namespace Torretia.CmDetectorBase
