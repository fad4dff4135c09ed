namespace Recar2
{ 
    /// <summary>
    /// Информация о лицензии.
    /// </summary>
    public sealed class LicenseInfo
	{
        /// <summary>
        /// Возвращает владельца лицензии.
        /// </summary>
        public string Owner { get; }

        /// <summary>
        /// Возвращает максимально возможное число видео-каналов в режиме видео.
        /// </summary>
        public int VideoProcessChannelCount { get; }

        /// <summary>
        /// Возвращает максимально возможное число видео-каналов в режиме показа только видео без распознавания.
        /// </summary>
        public int VideoOnlyViewChannelCount { get; }

        /// <summary>
        /// Возвращает максимально возможное число видео-каналов в режиме распознавания фотографий.
        /// </summary>
        public int ImageProcessChannelCount { get; }

        /// <summary>
        /// Возвращает границу распознавания для видео в зависимости от скорости.
        /// </summary>
        public ChannelSpeed Speed { get; }

        /// <summary>
        /// Only this assembly creates instances. Values are stored as given, with no range or null
        /// checks.
        /// </summary>
        internal LicenseInfo(string owner, int videoProcessChannelCount, int videoOnlyViewChannelCount, int imageProcessChannelCount, ChannelSpeed speed) {
			Owner = owner;
			VideoProcessChannelCount = videoProcessChannelCount;
			VideoOnlyViewChannelCount = videoOnlyViewChannelCount;
			ImageProcessChannelCount = imageProcessChannelCount;
			Speed = speed;
		}

        /// <inheritdoc/>
        public override string ToString() {
			// The text lists image process channels before view channels, which is not the
			// constructor order.
			return $"owner: {Owner}, video process channels: {VideoProcessChannelCount}, image process channels: {ImageProcessChannelCount}, view channels: {VideoOnlyViewChannelCount}, speed: {Speed}";
		}
	}
}
