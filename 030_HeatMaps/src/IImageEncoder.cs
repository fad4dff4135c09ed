/*
 * Contract that maps a byte buffer and a double value to one byte.
 */
using HeatMaps.Logic;

public interface IImageEncoder
{
    #region methods

    byte EncodeImage(byte[] data, double value);

    #endregion methods
}
