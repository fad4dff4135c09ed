using Gardalor;

/// <summary>Декодер (абстрактный класс).</summary>
public abstract class DecoderBase2 : DecoderBase
{
    /// <summary>Декодирует данные.</summary>
    /// <returns>True - если данные декодированны; False - если нет.</returns>
    public virtual bool Decode(ref byte[] imageData, ref int dataLength, Int32Size size)
    {
        // The default reports nothing decoded; derived decoders override it.
        return false;
    } //Decode
} //DecoderBase2

/// <summary>Проверка декодера.</summary>
public delegate bool DecoderPredicate(DecoderBase decoder);
