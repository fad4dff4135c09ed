namespace Gardalor.Decoders.CodecWrapper
{
    /// <summary>
    /// <para>Codec Wrapper H264 Hw Decoder.</para>
    /// <para>Назанчение:</para>
    /// Изолирует функциональность проигрывания видоеи от конкретной нвидия/Intel реализации.
    /// <para>Потокобезопасность.</para>
    /// Потокобезопасновсть не гарантируется. Но сессии можно использовать параллельно на разных потоках.
    /// <para>Порядок вызова :</para>
    /// 0. Переключиться в режим проигрывания видео ( SetStateVideoPlayback )
    /// 1. <see cref="InitCpu"/>
    /// 2. <see cref="InitGpu"/>
    /// 3. <see cref="DecodeBuffer"/>
    /// </summary>
    public interface ICodecWrapperH264HwDecoder : IDecoderExtension, System.IDisposable, DirectView.Decoder.IDirectViewDecoderService
    {
        /// <summary>
        /// The stride fields describe buffer layout and may be larger than the frame width and
        /// height.
        /// </summary>
        int FrameWidth { get; set; }
        int FrameHeight { get; set; }
        int StrideWidth { get; set; }
        int StrideHeight { get; set; }
        bool IsHardwareAccelerated { get; set; }
        bool IsReady { get; }
        bool HasPendingFrames { get; }
        byte[] ExtraData { get; set; }

        /// <summary>
        /// <para>Создает вычислительную сессию.</para>
        /// <para>Создает массив адресов из буфера байт</para>
        /// <para>Определяет размер буфера</para>
        /// <para>Определяет размер картнки.</para>
        /// <para>Нужно заметить, что этот метод можно вызывать несколько раз для одного и того же объекта, например в случае, когда сессия
        /// была сброшена или ее надо переинициализировать</para>
        /// </summary>
        int InitCpu(byte[] specInitData);

        /// <summary>
        /// <para>Связывает выделенные буфера видеокарты с буферами адресного пространства.</para>
        /// </summary>
        int InitGpu(DirectView.Base.IDirectViewWindow hwndSource, DirectView.Base.IDirectViewDevice device);

        /// <summary>
        /// The ref byte arrays may be replaced by the decoder, so callers should read them again
        /// after the call instead of keeping the old references.
        /// </summary>
        bool DecodeBuffer(bool isKeyFrame, IReferencedBytes buff, ref VideoRequiredTypes videoRequiredType, ref byte[] bgrByRef, ref byte[] bgr8X8ByRef);

        /// <summary>
        /// <para>Освободить все связанные с дескриптором сессии ресурсы.</para>
        /// </summary>
        void FreeUnmanaged();
    }
}
