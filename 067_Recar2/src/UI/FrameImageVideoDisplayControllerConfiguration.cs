/*
 * Holds the display options of one video window so they can be copied from a live
 * FrameImageVideoDisplayController, written to object storage, read back and pushed onto a
 * controller again. Saving runs FetchFrom then Save, and restoring runs Load then ApplyTo. Values
 * equal to the nested defaults are left out of storage, and Load falls back to those same defaults
 * for any missing parameter, so a sparse record restores the same settings. The contrast rectangle
 * is stored and applied only together with a switched-on contrast flag.
 */
using System.Collections.Generic;
using System.Drawing;
using Dalledor;
using Dalledor.Storage;
using Dalledor.Verify;
using Recar2.Core.UI;

namespace Recar2.UI
{
    internal sealed class FrameImageVideoDisplayControllerConfiguration
    {
        /// <summary>
        /// Default values used by the constructor, Save and Load. IsNotDefault compares against its
        /// own literals instead, so a changed default has to be changed there too.
        /// </summary>
        private static class Default
        {
            // ReSharper disable once MemberHidesStaticFromOuterClass
            public const bool ShowChannelName = true;
            public const bool ShowFps = true;
            public const OverlayVisibility VideoSourceWidgetsVisibility = OverlayVisibility.PlayerWhenPaused;
            public const bool ShowVideoStream = true;
            public const bool ShowImageContrast = false;
            public const bool ShowRecognitionStage = false;
            public const bool ShowRecognizedNumber = true;
            public const bool ShowMotionData = false;
            public const bool ShowDecisionInfo = false;
        }

        public bool ShowChannelName { get; set; }
        public bool ShowFps { get; set; }
        public OverlayVisibility VideoSourceWidgetsVisibility { get; set; }
        public bool ShowVideoStream { get; set; }
        public bool ShowImageContrast { get; set; }
        public bool ShowRecognitionStage { get; set; }
        public bool ShowRecognizedNumber { get; set; }
        /// <summary>
        /// Has no entry in Default, so the constructor leaves it as Rectangle.Empty. It is stored
        /// and applied only while ShowImageContrast is true and the rectangle is non-empty.
        /// </summary>
        public Rectangle ImageContrastBounds { get; set; }
        public bool ShowMotionData { get; set; }
        public bool ShowDecisionInfo { get; set; }

        /// <summary>
        /// True when any flag or the widget visibility differs from its default.
        /// ImageContrastBounds is not checked, so a non-empty rectangle alone leaves this false.
        /// </summary>
        public bool IsNotDefault
        {
            get
            {
                return    !ShowChannelName
                       || !ShowFps
                       || !ShowVideoStream
                       ||  ShowImageContrast
                       ||  ShowRecognitionStage
                       ||  ShowMotionData
                       || !ShowRecognizedNumber
                       ||  VideoSourceWidgetsVisibility != OverlayVisibility.PlayerWhenPaused
                       ||  ShowDecisionInfo;
            }
        }

        /// <summary>
        /// Starts from the defaults, so a fresh instance reports IsNotDefault as false and Save on
        /// it writes nothing at all.
        /// </summary>
        public FrameImageVideoDisplayControllerConfiguration()
        {
            ShowChannelName              = Default.ShowChannelName;
            ShowFps                      = Default.ShowFps;
            ShowRecognizedNumber         = Default.ShowRecognizedNumber;
            ShowVideoStream              = Default.ShowVideoStream;
            ShowImageContrast            = Default.ShowImageContrast;
            ShowRecognitionStage         = Default.ShowRecognitionStage;
            ShowMotionData               = Default.ShowMotionData;
            VideoSourceWidgetsVisibility = Default.VideoSourceWidgetsVisibility;
            ShowDecisionInfo             = Default.ShowDecisionInfo;
        }

        /// <summary>
        /// Copies the controller's current state in. The fps flag is read from the controller's
        /// Image rather than the controller itself. Bounds are copied even when contrast display is
        /// off.
        /// </summary>
        public void FetchFrom(FrameImageVideoDisplayController controller)
        {
            Argument.IsNotNull(controller, nameof(controller));

            ShowVideoStream              = controller.ShowVideoStream;
            ShowChannelName              = controller.ShowChannelName;
            ShowFps                      = controller.Image.FPSVisible;
            ShowImageContrast            = controller.ShowImageContrast;
            ImageContrastBounds          = controller.ImageContrastBounds;
            ShowRecognitionStage         = controller.ShowRecognitionStage;
            ShowMotionData               = controller.ShowMotionData;
            ShowRecognizedNumber         = controller.ShowRecognizedNumber;
            ShowDecisionInfo             = controller.ShowDecisionInfo;
            VideoSourceWidgetsVisibility = controller.VideoSourceWidgetsVisibility;
        }

        /// <summary>
        /// Mirror of FetchFrom. The fps flag is again set on the controller's Image.
        /// </summary>
        public void ApplyTo(FrameImageVideoDisplayController controller)
        {
            Argument.IsNotNull(controller, nameof(controller));

            controller.ShowChannelName              = ShowChannelName;
            controller.Image.FPSVisible             = ShowFps;
            controller.ShowVideoStream              = ShowVideoStream;
            controller.ShowRecognitionStage         = ShowRecognitionStage;
            controller.ShowMotionData               = ShowMotionData;
            controller.ShowRecognizedNumber         = ShowRecognizedNumber;
            controller.VideoSourceWidgetsVisibility = VideoSourceWidgetsVisibility;

            // An empty rectangle, for example after Load found no stored bounds, is not pushed, so
            // the controller keeps the bounds it already has. The rectangle is assigned before the
            // contrast flag is set.
            if (ShowImageContrast && !ImageContrastBounds.IsEmpty)
                controller.ImageContrastBounds = ImageContrastBounds;
            controller.ShowImageContrast = ShowImageContrast;

            controller.ShowDecisionInfo = ShowDecisionInfo;
        }


        /// <summary>
        /// Writes the parameter only when it differs from its default. EqualityComparer lets the
        /// same helper handle the bool flags and the OverlayVisibility enum, and Load's
        /// TryReadParameter supplies the default back for anything skipped.
        /// </summary>
        private static void SaveIfNotDefault<T>(IObjectStorageWriter writer, string name, T value, T defaultValue)
        {
            if (!EqualityComparer<T>.Default.Equals(value, defaultValue))
                writer.WriteParameter(name, value);
        }

        public void Save(IObjectStorageWriter writer)
        {
            Argument.IsNotNull(writer, nameof(writer));

            SaveIfNotDefault(writer, nameof(ShowChannelName),              ShowChannelName,              Default.ShowChannelName);
            SaveIfNotDefault(writer, nameof(ShowFps),                      ShowFps,                      Default.ShowFps);
            SaveIfNotDefault(writer, nameof(VideoSourceWidgetsVisibility), VideoSourceWidgetsVisibility, Default.VideoSourceWidgetsVisibility);
            SaveIfNotDefault(writer, nameof(ShowVideoStream),              ShowVideoStream,              Default.ShowVideoStream);
            SaveIfNotDefault(writer, nameof(ShowRecognitionStage),         ShowRecognitionStage,         Default.ShowRecognitionStage);
            SaveIfNotDefault(writer, nameof(ShowMotionData),               ShowMotionData,               Default.ShowMotionData);

            // The flag and rectangle are written together or not at all. For example,
            // ShowImageContrast true with empty bounds writes neither, so a later Load reads
            // ShowImageContrast as false. The rectangle is a child object with four integer
            // attributes that Load reads back by the same names.
            if (ShowImageContrast && !ImageContrastBounds.IsEmpty)
            {
                writer.WriteParameter(nameof(ShowImageContrast), ShowImageContrast);

                var childWriter = writer.BeginChildObject(nameof(ImageContrastBounds));
                childWriter.WriteAttribute("X", ImageContrastBounds.X);
                childWriter.WriteAttribute("Y", ImageContrastBounds.Y);
                childWriter.WriteAttribute("Width", ImageContrastBounds.Width);
                childWriter.WriteAttribute("Height", ImageContrastBounds.Height);
                writer.EndChildObject(childWriter);
            }

            SaveIfNotDefault(writer, nameof(ShowRecognizedNumber), ShowRecognizedNumber, Default.ShowRecognizedNumber);
            SaveIfNotDefault(writer, nameof(ShowDecisionInfo),     ShowDecisionInfo,     Default.ShowDecisionInfo);
        }

        /// <summary>
        /// Every flag falls back to its Default value when the parameter is absent, which matches
        /// what Save leaves out.
        /// </summary>
        public void Load(IObjectStorageReader reader)
        {
            Argument.IsNotNull(reader, nameof(reader));

            ShowChannelName              = reader.TryReadParameter(nameof(ShowChannelName),              Default.ShowChannelName);
            ShowFps                      = reader.TryReadParameter(nameof(ShowFps),                      Default.ShowFps);
            ShowVideoStream              = reader.TryReadParameter(nameof(ShowVideoStream),              Default.ShowVideoStream);
            ShowRecognitionStage         = reader.TryReadParameter(nameof(ShowRecognitionStage),         Default.ShowRecognitionStage);
            ShowMotionData               = reader.TryReadParameter(nameof(ShowMotionData),               Default.ShowMotionData);
            ShowImageContrast            = reader.TryReadParameter(nameof(ShowImageContrast),            Default.ShowImageContrast);
            ShowRecognizedNumber         = reader.TryReadParameter(nameof(ShowRecognizedNumber),         Default.ShowRecognizedNumber);
            ShowDecisionInfo             = reader.TryReadParameter(nameof(ShowDecisionInfo),             Default.ShowDecisionInfo);
            VideoSourceWidgetsVisibility = reader.TryReadParameter(nameof(VideoSourceWidgetsVisibility), Default.VideoSourceWidgetsVisibility);

            // Bounds are read only when the flag is set; otherwise ImageContrastBounds keeps its
            // previous value. Once the child exists, its four attributes are read with
            // ReadAttribute rather than a Try variant. A missing child gives Rectangle.Empty,
            // which ApplyTo then does not push to the controller.
            if (ShowImageContrast)
            {
                var childReader = reader.TryGetChildStorage(nameof(ImageContrastBounds));

                Rectangle rect;
                if (childReader != null)
                    rect = new Rectangle(childReader.ReadAttribute<int>("X"),
                                         childReader.ReadAttribute<int>("Y"),
                                         childReader.ReadAttribute<int>("Width"),
                                         childReader.ReadAttribute<int>("Height"));
                else
                    rect = Rectangle.Empty;
                ImageContrastBounds = rect;
            }
        }
    }
}
