// Stand-in for TensorFlowSharp, the .NET binding of TensorFlow, and its native engine (neither is to be had here).
// It holds the members that 028_Server and 042_part call and computes them in managed code: the operations that the
// programs build themselves (Const, Placeholder, Reshape, Cast, ExpandDims, Reverse, Div, Sub, Maximum, Round, Shape,
// Slice, ConcatV2, Stack, Pad, ResizeBilinear) run for real on their inputs, and a session evaluates the fetched
// outputs from the fed inputs; its one device is the CPU. A model imported with ImportGraphDef is not a TensorFlow
// GraphDef (those are refused with a TFException): the stand-in reads a single dense layer in its own format,
// little-endian: "TFSD", the output node's name (int32 byte count, UTF-8), int32 input count, int32 output count,
// float32 weights (output by output, one per input) and float32 biases. Its input is the tensor mapped in with
// AddInputMapping; its output is a Float tensor of shape [1, outputs]. A model that starts "TFSR" instead gives its
// output's shape after the name (int32 rank, then int32 dimensions whose product is the output count).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace TensorFlow
{
    public enum TFDataType
    {
        Float = 1,
        Int32 = 3,
        UInt8 = 4,
        Int64 = 9,
        Bool = 10
    }

    public enum DeviceType
    {
        CPU,
        GPU,
        TPU
    }

    public class DeviceAttributes
    {
        internal DeviceAttributes(string name, DeviceType deviceType, long memoryLimitBytes)
        {
            Name = name;
            DeviceType = deviceType;
            MemoryLimitBytes = memoryLimitBytes;
        }

        public string Name { get; }

        public DeviceType DeviceType { get; }

        public long MemoryLimitBytes { get; }
    }

    public class TFException : Exception
    {
        public TFException(string message) : base(message) { }
    }

    /// <summary>A serialized graph (model) given to ImportGraphDef.</summary>
    public class TFBuffer : IDisposable
    {
        internal readonly byte[] Bytes;

        public TFBuffer(byte[] buffer)
        {
            Bytes = buffer ?? new byte[0];
        }

        public void Dispose() { }
    }

    /// <summary>The value of a tensor: its type, its shape and its elements row by row (in native memory).</summary>
    public class TFTensor : IDisposable
    {
        internal readonly TFDataType Type;
        public readonly long[] Shape;
        internal readonly double[] Values;
        private IntPtr data;

        /// <summary>A one-dimensional UInt8 tensor of the bytes.</summary>
        public TFTensor(byte[] bytes) : this(TFDataType.UInt8, new long[] { bytes.Length }, bytes.Select(b => (double)b).ToArray())
        {
        }

        /// <summary>A one-dimensional Int32 tensor of the values.</summary>
        public TFTensor(int[] values) : this(TFDataType.Int32, new long[] { values.Length }, values.Select(v => (double)v).ToArray())
        {
        }

        internal TFTensor(TFDataType type, long[] shape, double[] values)
        {
            Type = type;
            Shape = shape;
            Values = values;
        }

        internal static int ElementSize(TFDataType type)
        {
            switch (type)
            {
                case TFDataType.UInt8: case TFDataType.Bool: return 1;
                case TFDataType.Int64: return 8;
                default: return 4;
            }
        }

        public UIntPtr TensorByteSize => new UIntPtr((ulong)(Values.Length * ElementSize(Type)));

        /// <summary>The elements in native memory, as the type stores them.</summary>
        public IntPtr Data
        {
            get
            {
                if (data != IntPtr.Zero)
                    return data;
                int size = ElementSize(Type);
                var bytes = new byte[Values.Length * size];
                for (int i = 0; i < Values.Length; i++)
                {
                    switch (Type)
                    {
                        case TFDataType.Float: BitConverter.GetBytes((float)Values[i]).CopyTo(bytes, i * size); break;
                        case TFDataType.Int32: BitConverter.GetBytes((int)Values[i]).CopyTo(bytes, i * size); break;
                        case TFDataType.Int64: BitConverter.GetBytes((long)Values[i]).CopyTo(bytes, i * size); break;
                        default: bytes[i] = (byte)Values[i]; break;
                    }
                }
                data = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
                Marshal.Copy(bytes, 0, data, bytes.Length);
                return data;
            }
        }

        /// <summary>The elements as a .NET array of the tensor's shape: jagged (T[][]…) or multidimensional.</summary>
        public object GetValue(bool jagged = false)
        {
            Type element = ElementType();
            if (Shape.Length == 0)
                return Convert.ChangeType(Values[0], element);
            if (!jagged)
            {
                var array = Array.CreateInstance(element, Shape.Select(d => (int)d).ToArray());
                var index = new int[Shape.Length];
                for (int i = 0; i < Values.Length; i++)
                {
                    for (int d = Shape.Length - 1, rest = i; d >= 0; d--)
                    {
                        index[d] = rest % (int)Shape[d];
                        rest /= (int)Shape[d];
                    }
                    array.SetValue(Convert.ChangeType(Values[i], element), index);
                }
                return array;
            }
            int offset = 0;
            return Jagged(element, 0, ref offset);
        }

        private Array Jagged(Type element, int dimension, ref int offset)
        {
            int length = (int)Shape[dimension];
            Type itemType = element;
            for (int d = dimension + 1; d < Shape.Length; d++)
                itemType = itemType.MakeArrayType();
            var array = Array.CreateInstance(itemType, length);
            for (int i = 0; i < length; i++)
            {
                if (dimension == Shape.Length - 1)
                    array.SetValue(Convert.ChangeType(Values[offset++], element), i);
                else
                    array.SetValue(Jagged(element, dimension + 1, ref offset), i);
            }
            return array;
        }

        private Type ElementType()
        {
            switch (Type)
            {
                case TFDataType.Float: return typeof(float);
                case TFDataType.Int32: return typeof(int);
                case TFDataType.Int64: return typeof(long);
                case TFDataType.Bool: return typeof(bool);
                default: return typeof(byte);
            }
        }

        public void Dispose()
        {
            if (data != IntPtr.Zero)
                Marshal.FreeHGlobal(data);
            data = IntPtr.Zero;
        }
    }

    /// <summary>One output of an operation.</summary>
    public struct TFOutput
    {
        public TFOutput(TFOperation operation, int index)
        {
            Operation = operation;
            Index = index;
        }

        public TFOperation Operation { get; }

        public int Index { get; }
    }

    /// <summary>A node of a graph: what it computes from its inputs.</summary>
    public class TFOperation
    {
        internal readonly string Name;
        internal readonly Func<Func<TFOutput, TFTensor>, TFTensor> Compute;

        internal TFOperation(string name, Func<Func<TFOutput, TFTensor>, TFTensor> compute)
        {
            Name = name;
            Compute = compute;
        }

        public TFOutput this[int index] => new TFOutput(this, index);
    }

    public class TFImportGraphDefOptions : IDisposable
    {
        internal readonly Dictionary<string, TFOutput> InputMappings = new Dictionary<string, TFOutput>();

        /// <summary>The imported graph's input srcName (output srcIndex) is replaced by dst.</summary>
        public void AddInputMapping(string srcName, int srcIndex, TFOutput dst)
        {
            InputMappings[srcName + ":" + srcIndex] = dst;
        }

        public void Dispose() { }
    }

    public class TFGraph : IDisposable
    {
        private readonly Dictionary<string, TFOperation> operations = new Dictionary<string, TFOperation>();
        private int count;

        /// <summary>The operation of that name; throws when the graph has none.</summary>
        public TFOperation this[string name]
        {
            get
            {
                if (!operations.TryGetValue(name, out var operation))
                    throw new TFException($"The graph has no operation '{name}'");
                return operation;
            }
        }

        private TFOutput Add(string type, string name, Func<Func<TFOutput, TFTensor>, TFTensor> compute)
        {
            name = name ?? type + "_" + count++;
            if (operations.ContainsKey(name))
                throw new TFException($"Duplicate node name in graph: '{name}'");
            var operation = new TFOperation(name, compute);
            operations[name] = operation;
            return operation[0];
        }

        /// <summary>A constant: a number or a one-dimensional array of bool, int, long or float.</summary>
        private static TFTensor ConstTensor(object value)
        {
            TFTensor tensor;
            switch (value)
            {
                case bool[] b: tensor = new TFTensor(TFDataType.Bool, new long[] { b.Length }, b.Select(x => x ? 1.0 : 0.0).ToArray()); break;
                case int[] i: tensor = new TFTensor(TFDataType.Int32, new long[] { i.Length }, i.Select(x => (double)x).ToArray()); break;
                case long[] l: tensor = new TFTensor(TFDataType.Int64, new long[] { l.Length }, l.Select(x => (double)x).ToArray()); break;
                case float[] f: tensor = new TFTensor(TFDataType.Float, new long[] { f.Length }, f.Select(x => (double)x).ToArray()); break;
                case int i: tensor = new TFTensor(TFDataType.Int32, new long[0], new double[] { i }); break;
                case long l: tensor = new TFTensor(TFDataType.Int64, new long[0], new double[] { l }); break;
                case float f: tensor = new TFTensor(TFDataType.Float, new long[0], new double[] { f }); break;
                default: throw new TFException("Unsupported constant " + value);
            }
            return tensor;
        }

        public TFOutput Const(object value, string operName = null)
        {
            var tensor = ConstTensor(value);
            return Add("Const", operName, run => tensor);
        }

        /// <summary>An input that a session run must feed; the shape is not checked.</summary>
        public TFOutput Placeholder(TFDataType dtype, long[] shape = null, string operName = null)
        {
            TFOperation self = null;
            var output = Add("Placeholder", operName, run => { throw new TFException($"You must feed a value for placeholder tensor '{self.Name}'"); });
            self = output.Operation;
            return output;
        }

        public TFOutput Reshape(TFOutput tensor, TFOutput shape, string operName = null)
        {
            return Add("Reshape", operName, run =>
            {
                var x = run(tensor);
                var dims = run(shape).Values.Select(d => (long)d).ToArray();
                if (dims.Aggregate(1L, (a, d) => a * d) != x.Values.Length)
                    throw new TFException($"Input to reshape is a tensor with {x.Values.Length} values, but the requested shape has {dims.Aggregate(1L, (a, d) => a * d)}");
                return new TFTensor(x.Type, dims, x.Values);
            });
        }

        public TFOutput Cast(TFOutput x, TFDataType DstT, string operName = null)
        {
            return Add("Cast", operName, run =>
            {
                var t = run(x);
                Func<double, double> convert;
                switch (DstT)
                {
                    case TFDataType.Float: convert = v => (float)v; break;
                    case TFDataType.UInt8: convert = v => (byte)(long)v; break;
                    case TFDataType.Bool: convert = v => v != 0 ? 1 : 0; break;
                    default: convert = v => Math.Truncate(v); break;
                }
                return new TFTensor(DstT, t.Shape, t.Values.Select(convert).ToArray());
            });
        }

        /// <summary>Inserts a dimension of 1 at the axis (counted from the end when negative).</summary>
        public TFOutput ExpandDims(TFOutput input, TFOutput dim, string operName = null)
        {
            return Add("ExpandDims", operName, run =>
            {
                var t = run(input);
                int axis = (int)run(dim).Values[0];
                if (axis < 0)
                    axis += t.Shape.Length + 1;
                var shape = t.Shape.ToList();
                shape.Insert(axis, 1);
                return new TFTensor(t.Type, shape.ToArray(), t.Values);
            });
        }

        /// <summary>Reverses the dimensions marked true.</summary>
        public TFOutput Reverse(TFOutput tensor, TFOutput dims, string operName = null)
        {
            return Add("Reverse", operName, run =>
            {
                var t = run(tensor);
                var flip = run(dims).Values.Select(v => v != 0).ToArray();
                if (flip.Length != t.Shape.Length)
                    throw new TFException("'dims' must have the same number of values as 'input' has dimensions");
                var result = new double[t.Values.Length];
                var index = new long[t.Shape.Length];
                for (int i = 0; i < t.Values.Length; i++)
                {
                    long rest = i, target = 0;
                    for (int d = t.Shape.Length - 1; d >= 0; d--)
                    {
                        index[d] = rest % t.Shape[d];
                        rest /= t.Shape[d];
                    }
                    for (int d = 0; d < t.Shape.Length; d++)
                        target = target * t.Shape[d] + (flip[d] ? t.Shape[d] - 1 - index[d] : index[d]);
                    result[target] = t.Values[i];
                }
                return new TFTensor(t.Type, t.Shape, result);
            });
        }

        /// <summary>Element by element, a one-element side applied to every element of the other; x's type.</summary>
        private TFOutput Elementwise(string type, TFOutput x, TFOutput y, string operName, Func<double, double, double> f)
        {
            return Add(type, operName, run =>
            {
                var a = run(x);
                var b = run(y);
                if (a.Values.Length != b.Values.Length && a.Values.Length != 1 && b.Values.Length != 1)
                    throw new TFException($"Incompatible shapes for {type}");
                var shape = b.Values.Length > a.Values.Length || (b.Values.Length == a.Values.Length && b.Shape.Length > a.Shape.Length) ? b.Shape : a.Shape;
                int n = Math.Max(a.Values.Length, b.Values.Length);
                var result = new double[n];
                for (int i = 0; i < n; i++)
                    result[i] = f(a.Values[a.Values.Length == 1 ? 0 : i], b.Values[b.Values.Length == 1 ? 0 : i]);
                return new TFTensor(a.Type, shape, result);
            });
        }

        public TFOutput Div(TFOutput x, TFOutput y, string operName = null)
        {
            return Elementwise("Div", x, y, operName, (a, b) => a / b);
        }

        public TFOutput Sub(TFOutput x, TFOutput y, string operName = null)
        {
            return Elementwise("Sub", x, y, operName, (a, b) => a - b);
        }

        public TFOutput Maximum(TFOutput x, TFOutput y, string operName = null)
        {
            return Elementwise("Maximum", x, y, operName, Math.Max);
        }

        /// <summary>To the nearest whole number, halves to the even one.</summary>
        public TFOutput Round(TFOutput x, string operName = null)
        {
            return Add("Round", operName, run =>
            {
                var t = run(x);
                return new TFTensor(t.Type, t.Shape, t.Values.Select(v => Math.Round(v, MidpointRounding.ToEven)).ToArray());
            });
        }

        /// <summary>A constant of the given type.</summary>
        public TFOutput Const(object value, TFDataType dtype, string operName = null)
        {
            var t = ConstTensor(value);
            return Add("Const", operName, run => new TFTensor(dtype, t.Shape, t.Values));
        }

        /// <summary>The dimensions of the input, as a one-dimensional Int32 tensor.</summary>
        public TFOutput Shape(TFOutput input, TFDataType out_type = TFDataType.Int32, string operName = null)
        {
            return Add("Shape", operName, run =>
            {
                var t = run(input);
                return new TFTensor(out_type, new long[] { t.Shape.Length }, t.Shape.Select(d => (double)d).ToArray());
            });
        }

        private static long[] Strides(long[] shape)
        {
            var strides = new long[shape.Length];
            long stride = 1;
            for (int d = shape.Length - 1; d >= 0; d--)
            {
                strides[d] = stride;
                stride *= shape[d];
            }
            return strides;
        }

        /// <summary>The block that starts at begin and has size (-1: to the end) in each dimension.</summary>
        public TFOutput Slice(TFOutput input, TFOutput begin, TFOutput size, string operName = null)
        {
            return Add("Slice", operName, run =>
            {
                var t = run(input);
                var start = run(begin).Values.Select(v => (long)v).ToArray();
                var sizes = run(size).Values.Select(v => (long)v).ToArray();
                if (start.Length != t.Shape.Length || sizes.Length != t.Shape.Length)
                    throw new TFException("Expected begin and size to have one value per dimension of the input");
                var shape = new long[t.Shape.Length];
                for (int d = 0; d < shape.Length; d++)
                {
                    shape[d] = sizes[d] < 0 ? t.Shape[d] - start[d] : sizes[d];
                    if (start[d] < 0 || shape[d] < 0 || start[d] + shape[d] > t.Shape[d])
                        throw new TFException($"Expected size[{d}] in [0, {t.Shape[d] - start[d]}]");
                }
                var strides = Strides(t.Shape);
                var outStrides = Strides(shape);
                var result = new double[shape.Aggregate(1L, (a, d) => a * d)];
                for (long i = 0; i < result.Length; i++)
                {
                    long source = 0;
                    for (int d = 0; d < shape.Length; d++)
                        source += (start[d] + i / outStrides[d] % shape[d]) * strides[d];
                    result[i] = t.Values[source];
                }
                return new TFTensor(t.Type, shape, result);
            });
        }

        /// <summary>Joins tensors of the same shape but at the axis, along it; stacked adds the axis first.</summary>
        private TFOutput Join(string type, TFOutput[] values, Func<Func<TFOutput, TFTensor>, int> axisOf, bool stacked, string operName)
        {
            return Add(type, operName, run =>
            {
                var parts = values.Select(run).ToArray();
                int axis = axisOf(run);
                var shapes = parts.Select(p => stacked ? p.Shape.Take(axis).Concat(new long[] { 1 }).Concat(p.Shape.Skip(axis)).ToArray() : p.Shape).ToArray();
                if (axis < 0 || axis >= shapes[0].Length)
                    throw new TFException($"Axis {axis} out of range");
                for (int i = 1; i < shapes.Length; i++)
                    if (shapes[i].Length != shapes[0].Length || Enumerable.Range(0, shapes[0].Length).Any(d => d != axis && shapes[i][d] != shapes[0][d]))
                        throw new TFException($"{type}: the shapes of the inputs do not match");
                long outer = shapes[0].Take(axis).Aggregate(1L, (a, d) => a * d);
                var result = new List<double>();
                for (long o = 0; o < outer; o++)
                    for (int i = 0; i < parts.Length; i++)
                    {
                        long chunk = shapes[i].Skip(axis).Aggregate(1L, (a, d) => a * d);
                        for (long k = 0; k < chunk; k++)
                            result.Add(parts[i].Values[o * chunk + k]);
                    }
                var shape = (long[])shapes[0].Clone();
                shape[axis] = shapes.Sum(s => s[axis]);
                return new TFTensor(parts[0].Type, shape, result.ToArray());
            });
        }

        public TFOutput ConcatV2(TFOutput[] values, TFOutput axis, string operName = null)
        {
            return Join("ConcatV2", values, run => (int)run(axis).Values[0], false, operName);
        }

        public TFOutput Stack(TFOutput[] values, long? axis = 0, string operName = null)
        {
            return Join("Stack", values, run => (int)(axis ?? 0), true, operName);
        }

        /// <summary>Pads each dimension with zeros: paddings is [rank, 2], the count before and after.</summary>
        public TFOutput Pad(TFOutput input, TFOutput paddings, string operName = null)
        {
            return Add("Pad", operName, run =>
            {
                var t = run(input);
                var p = run(paddings);
                if (p.Values.Length != 2 * t.Shape.Length)
                    throw new TFException("The first dimension of paddings must be the rank of inputs");
                var before = Enumerable.Range(0, t.Shape.Length).Select(d => (long)p.Values[2 * d]).ToArray();
                var shape = Enumerable.Range(0, t.Shape.Length).Select(d => t.Shape[d] + before[d] + (long)p.Values[2 * d + 1]).ToArray();
                if (before.Any(b => b < 0) || shape.Where((d, i) => d < t.Shape[i]).Any())
                    throw new TFException("Paddings must be non-negative");
                var strides = Strides(t.Shape);
                var outStrides = Strides(shape);
                var result = new double[shape.Aggregate(1L, (a, d) => a * d)];
                for (long i = 0; i < t.Values.Length; i++)
                {
                    long target = 0;
                    for (int d = 0; d < shape.Length; d++)
                        target += (i / strides[d] % t.Shape[d] + before[d]) * outStrides[d];
                    result[target] = t.Values[i];
                }
                return new TFTensor(t.Type, shape, result);
            });
        }

        /// <summary>
        /// Resizes [batch, height, width, channels] images to size (new height, new width) by bilinear interpolation
        /// (a target pixel y samples the source at y * height / new height); the result is Float.
        /// </summary>
        public TFOutput ResizeBilinear(TFOutput images, TFOutput size, bool? align_corners = null, string operName = null)
        {
            return Add("ResizeBilinear", operName, run =>
            {
                var t = run(images);
                var newSize = run(size).Values.Select(v => (int)v).ToArray();
                if (t.Shape.Length != 4 || newSize.Length != 2 || newSize[0] <= 0 || newSize[1] <= 0)
                    throw new TFException("ResizeBilinear takes a 4-D input and a positive size (height, width)");
                long batch = t.Shape[0], height = t.Shape[1], width = t.Shape[2], channels = t.Shape[3];
                int outHeight = newSize[0], outWidth = newSize[1];
                double scaleY = (double)height / outHeight, scaleX = (double)width / outWidth;
                var result = new double[batch * outHeight * outWidth * channels];
                long o = 0;
                for (long b = 0; b < batch; b++)
                    for (int y = 0; y < outHeight; y++)
                    {
                        double sy = y * scaleY;
                        long y0 = (long)sy, y1 = Math.Min(y0 + 1, height - 1);
                        double fy = sy - y0;
                        for (int x = 0; x < outWidth; x++)
                        {
                            double sx = x * scaleX;
                            long x0 = (long)sx, x1 = Math.Min(x0 + 1, width - 1);
                            double fx = sx - x0;
                            for (long c = 0; c < channels; c++)
                            {
                                double V(long yy, long xx) => t.Values[((b * height + yy) * width + xx) * channels + c];
                                double top = V(y0, x0) + (V(y0, x1) - V(y0, x0)) * fx;
                                double bottom = V(y1, x0) + (V(y1, x1) - V(y1, x0)) * fx;
                                result[o++] = (float)(top + (bottom - top) * fy);
                            }
                        }
                    }
                return new TFTensor(TFDataType.Float, new long[] { batch, outHeight, outWidth, channels }, result);
            });
        }

        /// <summary>Imports a model in the stand-in's dense-layer format (see the top of this file).</summary>
        public void ImportGraphDef(TFBuffer graphDef, TFImportGraphDefOptions options, string prefix = "")
        {
            var bytes = graphDef.Bytes;
            string magic = bytes.Length < 16 ? null : Encoding.ASCII.GetString(bytes, 0, 4);
            if (magic != "TFSD" && magic != "TFSR")
                throw new TFException("Invalid GraphDef");
            if (options == null || options.InputMappings.Count != 1)
                throw new TFException("The model's input must be mapped to one tensor of this graph");
            TFOutput input = options.InputMappings.Values.Single();
            using (var reader = new BinaryReader(new MemoryStream(bytes, 4, bytes.Length - 4)))
            {
                string name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                long[] shape = null;
                if (magic == "TFSR")
                {
                    shape = new long[reader.ReadInt32()];
                    for (int d = 0; d < shape.Length; d++)
                        shape[d] = reader.ReadInt32();
                }
                int inputs = reader.ReadInt32();
                int outputs = reader.ReadInt32();
                if (shape != null && shape.Aggregate(1L, (a, d) => a * d) != outputs)
                    throw new TFException("Invalid GraphDef");
                if (inputs <= 0 || outputs <= 0 || reader.BaseStream.Length - reader.BaseStream.Position != 4L * outputs * (inputs + 1))
                    throw new TFException("Invalid GraphDef");
                var weights = new float[outputs * inputs];
                for (int i = 0; i < weights.Length; i++)
                    weights[i] = reader.ReadSingle();
                var biases = new float[outputs];
                for (int i = 0; i < outputs; i++)
                    biases[i] = reader.ReadSingle();
                Add("Dense", prefix + name, run =>
                {
                    var x = run(input);
                    if (x.Values.Length != inputs)
                        throw new TFException($"Matrix size-incompatible: the model takes {inputs} values, not {x.Values.Length}");
                    var y = new double[outputs];
                    for (int o = 0; o < outputs; o++)
                    {
                        double sum = biases[o];
                        for (int i = 0; i < inputs; i++)
                            sum += weights[o * inputs + i] * x.Values[i];
                        y[o] = (float)sum;
                    }
                    return new TFTensor(TFDataType.Float, shape ?? new long[] { 1, outputs }, y);
                });
            }
        }

        public void Dispose() { }
    }

    public class TFSession : IDisposable
    {
        public TFSession(TFGraph graph, object status = null)
        {
            Graph = graph;
        }

        public TFGraph Graph { get; }

        public Runner GetRunner()
        {
            return new Runner();
        }

        /// <summary>The devices the session runs on: the CPU (with TensorFlow's default memory limit for it).</summary>
        public DeviceAttributes[] ListDevices(object status = null)
        {
            return new[] { new DeviceAttributes("/job:localhost/replica:0/task:0/device:CPU:0", DeviceType.CPU, 268435456) };
        }

        public void Dispose() { }

        /// <summary>Feeds inputs, names the outputs to fetch, and runs.</summary>
        public class Runner
        {
            private readonly Dictionary<TFOperation, TFTensor> feeds = new Dictionary<TFOperation, TFTensor>();
            private readonly List<TFOutput> fetches = new List<TFOutput>();

            public Runner AddInput(TFOutput input, TFTensor value)
            {
                feeds[input.Operation] = value;
                return this;
            }

            public Runner Fetch(TFOutput output)
            {
                fetches.Add(output);
                return this;
            }

            public TFTensor[] Run()
            {
                var computed = new Dictionary<TFOperation, TFTensor>(feeds);
                TFTensor Evaluate(TFOutput output)
                {
                    if (!computed.TryGetValue(output.Operation, out var value))
                        computed[output.Operation] = value = output.Operation.Compute(Evaluate);
                    return value;
                }
                // Each fetched tensor is the caller's to dispose: a copy, not the fed or cached one.
                return fetches.Select(f => { var t = Evaluate(f); return new TFTensor(t.Type, t.Shape, t.Values); }).ToArray();
            }
        }
    }
}
