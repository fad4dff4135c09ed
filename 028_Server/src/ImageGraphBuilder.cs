using System.Drawing;
using TensorFlow;

internal static class ImageGraphBuilder
{
    internal const string GraphScope = "up";

    /// <summary>
    /// Создать оболочку для модели, настроить конвертацию и изменение арзмера входного изображения
    /// Формат, к входного датасета должен быть RGB888
    /// </summary>
    public static TFGraph BuildPreprocessGraph(TFBuffer modelBuffer, Size imageSize, string inputName)
    {
        // Создать оболочку для модели
        var graph = new TFGraph();

        // Здесь создадим преобразование входного изображения RGB888 в формат net, 
        // т.к. у модели такого не нашлось, 
        // также здесь изменим размер входного изображения
        var vv = new[] {false, false, false, true};
        // The mask reverses only the last axis, the channel axis of the [1, H, W, 3] tensor, which
        // swaps RGB to BGR.
        TFOutput axis = graph.Const(vv);
        TFOutput batchAxis = graph.Const(0);
        TFOutput disciple = graph.Const(255.0f);
        // The input must hold exactly Height*Width*3 bytes, or Reshape fails when the graph runs.
        TFOutput sizeBmp = graph.Const(new long[] { imageSize.Height, imageSize.Width, 3 });

        // Входные данные, фото в виде массива байт
        var input = graph.Placeholder(TFDataType.UInt8, null, DetectionSettings.TensorNames.InputNodeName);

        // Растаскиваем массив байт в матрицу размера входного фото
        var decodeBmp = graph.Reshape(input, sizeBmp);

        // Преобразуем байты в числа
        var doubleBmp = graph.Cast(decodeBmp, TFDataType.Float);

        // К массиву добавляем ось, для формата TfDataYolo Tiny
        var expandedBmp = graph.ExpandDims(doubleBmp, batchAxis);

        // Меняем местами RGB->BGR
        var shuffleBmp = graph.Reverse(expandedBmp, axis);

        // normalize color values -> [0.0, 1.0]
        var normalBmp = graph.Div(shuffleBmp, disciple);

        // выход - свзяанный с входом TfDataYolo
        var outputBmp = graph.Cast(normalBmp, TFDataType.Float, DetectionSettings.TensorNames.PreNetImageName);

        // Готовим входной массив
        var graphDef = new TFImportGraphDefOptions();

        // The model's inputName is replaced by the preprocessed image, so callers feed raw bytes
        // to InputNodeName. The mapping must be registered before ImportGraphDef to take effect.
        graphDef.AddInputMapping(inputName, 0, outputBmp);
        graph.ImportGraphDef(modelBuffer, graphDef);

        return graph;
    }
}
