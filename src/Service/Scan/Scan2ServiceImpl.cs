namespace TorviTro.Scan.Service.Scan
{
    /// <summary>
    /// Scan model 2 service: model 1 plus the scale, which is connected in Prepared, read before
    /// each parcel is sent and released in Dispose; the live weight grid and weight column show.
    /// </summary>
    public class Scan2ServiceImpl : Scan1ServiceImpl
    {
        protected override bool IsWeighing => true;
    }
}
