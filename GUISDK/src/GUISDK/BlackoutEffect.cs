using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace GUISDK
{
    /// <summary>
    /// Darkens the element it is set on to half its brightness: the owner window behind a dialog.
    /// </summary>
    public class BlackoutEffect : ShaderEffect
    {
        /// <summary>
        /// ps_2_0 byte code of: dcl_2d s0; dcl t0.xy; def c0, 0.5, 0.5, 0.5, 1; texld r0, t0, s0; mul r0, r0, c0;
        /// mov oC0, r0 (the colour halved, the alpha kept).
        /// </summary>
        private static readonly uint[] ShaderTokens =
        {
            0xFFFF0200,
            0x0200001F, 0x90000000, 0xA00F0800,
            0x0200001F, 0x80000000, 0xB0030000,
            0x05000051, 0xA00F0000, 0x3F000000, 0x3F000000, 0x3F000000, 0x3F800000,
            0x03000042, 0x800F0000, 0xB0E40000, 0xA0E40800,
            0x03000005, 0x800F0000, 0x80E40000, 0xA0E40000,
            0x02000001, 0x800F0800, 0x80E40000,
            0x0000FFFF
        };

        private static readonly PixelShader Shader = CreateShader();

        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(BlackoutEffect), 0);

        public BlackoutEffect()
        {
            PixelShader = Shader;
            UpdateShaderValue(InputProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        private static PixelShader CreateShader()
        {
            var bytes = new byte[ShaderTokens.Length * sizeof(uint)];
            Buffer.BlockCopy(ShaderTokens, 0, bytes, 0, bytes.Length);
            var shader = new PixelShader();
            shader.SetStreamSource(new MemoryStream(bytes));
            shader.Freeze();
            return shader;
        }
    }
}
