using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;

namespace PlateRecognition.Common.CountryParsing
{
    /// <summary>
    /// Трафарет
    /// </summary>    
    [Serializable]
    public class Stencil
    {
        /// <summary>
        /// Конструктор класса <see cref="Stencil"/>
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="countryId">Идентификатор страны</param>
        /// <param name="image">Картинка трафарета</param>
        public Stencil(string id, string countryId, Image image)
        {
            _id = id;
            _countryId = countryId;
            // The image is stored as PNG bytes rather than as an Image object so the stencil can
            // be serialized and no drawing handle is kept. The caller keeps ownership of the image
            // passed in.
            var imageMemoryStream = new MemoryStream();
            // Throws if image is null, so a stencil always carries image bytes.
            image.Save(imageMemoryStream, ImageFormat.Png);
            _imageBytes = imageMemoryStream.ToArray();
        }

        /// <summary>
        /// Идентификатор
        /// </summary>
        private readonly string _id;
        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// Идентификатор страны
        /// </summary>
        private readonly string _countryId;
        /// <summary>
        /// Идентификатор страны
        /// </summary>
        public string CountryId
        {
            get
            {
                return _countryId;
            }
        }

        /// <summary>
        /// Изображение трафарета
        /// </summary>
        public BitmapSource Image
        {
            get
            {
                // A fresh BitmapImage is decoded on every read, so callers should cache the result
                // instead of reading the property repeatedly.
                var imageObj = new BitmapImage();
                imageObj.BeginInit();
                // The stream is not disposed; without a cache option the image may keep reading
                // from it after EndInit, so it must stay open.
                imageObj.StreamSource = new MemoryStream(_imageBytes);
                imageObj.EndInit();
                return imageObj;
            }
        }

        private readonly byte[] _imageBytes;

        /// <summary>
        /// Шаблон
        /// </summary>
        public int TemplateNumber { get; set; }
    }
}
