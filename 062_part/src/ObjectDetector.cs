/*
 * Detector built on DetectorBase that loads its analyzers from a configuration and path, and
 * reports class id and minimum object height from the first analyzer, falling back to zero when
 * none are loaded.
 */
using Gardalor;
using Gardalor.Analysis;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

public class ObjectDetector : DetectorBase
	{
		public void Initialize(AnalysisConfig config, string path)
		{
			this.Load(config, path);
		}

		/// <summary>
		/// True only if the analyzer list exists and holds at least one entry; both properties
		/// below depend on this guard.
		/// </summary>
		public bool HasAnalyzers
		{
			get
			{
				return this.Analyzers != null && this.Analyzers.Count != 0;
			}
		}

		/// <summary>
		/// Read from the first analyzer alone, so later analyzers never affect it.
		/// </summary>
		public int ClassId
		{
			get
			{
				if (!this.HasAnalyzers)
				{
					return 0;
				}
				return this.Analyzers[0].ClassId;
			}
		}

		public double MinObjHeight
		{
			get
			{
				if (!this.HasAnalyzers)
				{
					return 0.0;
				}
				return this.Analyzers[0].GetMinObjHeight();
			}
		}

		/// <summary>
		/// Runs the base overload with this detector's analyzers and false, discarding the output
		/// image.
		/// </summary>
		public List<DetectedObject> FindObjects(ImageData image, int width, int height, List<Rectangle> zones, int maxObjects, DetectionOptions options)
		{
			ImageData imageData;
			return this.FindObjects(image, width, height, this.Analyzers, zones, maxObjects, options, out imageData, false);
		}
	}
