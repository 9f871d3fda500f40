namespace Agilent.Etms.MeasurementDrivers.MBO.Interfaces
{
    /// <summary>
    /// Contract of an RF port adapter, as ExtSnoopy implements it.
    /// </summary>
    public interface IMultiPortAdapter
    {
        void SelectRFPort(string port);
        string CalArrayField(string ArrayName);
        void ConfigureRFPort(string port, string dir);
    }
}
