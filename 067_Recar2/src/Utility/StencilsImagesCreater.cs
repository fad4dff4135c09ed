using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Dalledor;
using Dalledor.Verify;
using Recar2.Controls;
using Recar2.Core;

namespace Recar2.Utility
{
    /// <summary>
    /// Класс, отвечающий за создание и сохранение файлов с изображением всех доступных номерных знаков (стенсилов).
    /// </summary>
    public sealed class StencilsImagesCreater
    {
        /// <summary>
        /// Производит генерацию и сохраняет картинки номерных знаков в каталог "destDirectory". Имя файла - идентификатор знака. Расширение файла зависит от формата ImageFormat.
        /// </summary>
        public void SaveImages(String destDirectory)
        {
            // Throws on a null or empty path before any kernel is created.
            Argument.IsNeitherNullNorEmpty(destDirectory, nameof(destDirectory));
            // A separate kernel with default parameters, used only to list models and their
            // stencils. It is disposed when export ends.
            using (var kernel = new Kernel(new KernelInitializationParameters()))
            {
             
                foreach (var model in kernel.ModelsSettings.Models)
                {
                    foreach (var stencil in model.Stencils)
                    {
                        
                        // One subfolder per model Id. A model without stencils gets no folder,
                        // because the folder is created inside the stencil loop.
                        var dir = Path.Combine(destDirectory, model.Id);
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        #region Создание объекта PlateImage, отрисовывающий заполненный стенсил

                        using (var img = new PlateImage())
                        {
                            img.StencilId = stencil.Id;
                            // Each stencil is drawn filled with its own sample number.
                            img.Number = stencil.Description.Sample;

                            img.BackColor = BackColor;
                            img.Opacity = Opacity;

                            #endregion

                            #region Создание картинки и отрисовывание в ней номерного знака

                            // A non-positive ImageWidth or ImageHeight makes the Bitmap
                            // constructor throw.
                            using (var bitmap = new Bitmap(ImageWidth, ImageHeight))
                            {
                                using (var graphics = Graphics.FromImage(bitmap))
                                {
                                    img.Paint(graphics, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                                }

                                #endregion

                                #region Сохранение картинки в файл

                                // The default Png gives "<modelId>/<stencilId>.png".
                                var filename = Path.Combine(dir, String.Format("{0}.{1}", stencil.Id, ImageFormat.ToString().ToLower()));

                                bitmap.Save(filename, ImageFormat);

                                #endregion
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Формат выходных изображений. По умолчанию PNG.
        /// </summary>
        public ImageFormat ImageFormat { get; set; } = ImageFormat.Png;

        /// <summary>
        /// Ширина выходных изображений. По умолчанию 400.
        /// </summary>
        public int ImageWidth { get; set; } = 400;

        /// <summary>
        /// Высота выходных изображений. По умолчанию 200.
        /// </summary>
        public int ImageHeight { get; set; } = 200;

        /// <summary>
        /// Цвет фона. По умолчанию прозрачный.
        /// </summary>
        public Color BackColor { get; set; } = Color.Transparent;

        /// <summary>
        /// Коэффициент прозрачности. По умолчанию непрозрачный.
        /// </summary>
        public float Opacity { get; set; } = 1;
    }
}
