// STAND-IN for the effect compiler of MonoGame's content builder: packs a GLSL pixel shader into the
// MGFX format (version 10, OpenGL profile) that MonoGame's Effect constructor reads.
// The shader names its parameters itself:
//   #define name ps_uniforms_vec4[i].x        a float parameter in slot i of the constant buffer
//   #define name int(ps_uniforms_vec4[i].x)   an int parameter
//   uniform sampler2D name;                   a texture parameter (ps_s0 is SpriteBatch's own texture)
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Melrivik.Stubs
{
    public static class MgfxWriter
    {
        private const byte ClassScalar = 0;
        private const byte ClassObject = 3;
        private const byte TypeInt32 = 2;
        private const byte TypeSingle = 3;
        private const byte TypeTexture2D = 7;

        public static byte[] Pack(string glsl)
        {
            var scalars = Regex.Matches(glsl, @"#define\s+(\w+)\s+(int\()?ps_uniforms_vec4\[(\d+)\]")
                .Select(m => (Name: m.Groups[1].Value, IsInt: m.Groups[2].Success, Slot: int.Parse(m.Groups[3].Value)))
                .OrderBy(p => p.Slot)
                .ToList();
            var textures = Regex.Matches(glsl, @"uniform\s+sampler2D\s+(\w+)\s*;")
                .Select(m => m.Groups[1].Value)
                .Where(name => name != "ps_s0")
                .ToList();
            var slots = scalars.Count == 0 ? 0 : scalars.Max(p => p.Slot) + 1;

            var body = new MemoryStream();
            var writer = new BinaryWriter(body);

            // Constant buffer: one vec4 per scalar parameter
            writer.Write(slots > 0 ? 1 : 0);

            if (slots > 0)
            {
                writer.Write("ps_uniforms_vec4");
                writer.Write((short)(slots * 16));
                writer.Write(scalars.Count);

                for (var i = 0; i < scalars.Count; i++)
                {
                    writer.Write(i);
                    writer.Write((ushort)(scalars[i].Slot * 16));
                }
            }

            // The pixel shader, its extra textures on slots 1, 2 ...
            var code = Encoding.ASCII.GetBytes(glsl);
            writer.Write(1);
            writer.Write(false);
            writer.Write(code.Length);
            writer.Write(code);
            writer.Write((byte)textures.Count);

            for (var i = 0; i < textures.Count; i++)
            {
                writer.Write((byte)0);
                writer.Write((byte)(i + 1));
                writer.Write((byte)(i + 1));
                writer.Write(false);
                writer.Write(textures[i]);
                writer.Write((byte)(scalars.Count + i));
            }

            writer.Write((byte)(slots > 0 ? 1 : 0));

            if (slots > 0)
                writer.Write((byte)0);

            writer.Write((byte)0);

            // Parameters
            writer.Write(scalars.Count + textures.Count);

            foreach (var scalar in scalars)
            {
                WriteParameter(writer, ClassScalar, scalar.IsInt ? TypeInt32 : TypeSingle, scalar.Name, 1);
                writer.Write(0f);
            }

            foreach (var texture in textures)
                WriteParameter(writer, ClassObject, TypeTexture2D, texture, 0);

            // One technique of one pass; -1 keeps SpriteBatch's vertex shader
            writer.Write(1);
            writer.Write("Technique1");
            writer.Write(0);
            writer.Write(1);
            writer.Write("Pass1");
            writer.Write(0);
            writer.Write(-1);
            writer.Write(0);
            writer.Write(false);
            writer.Write(false);
            writer.Write(false);
            writer.Flush();

            var bodyBytes = body.ToArray();
            var result = new MemoryStream();
            var header = new BinaryWriter(result);
            header.Write(Encoding.ASCII.GetBytes("MGFX"));
            header.Write((byte)10);
            header.Write((byte)0);
            header.Write(Hash(bodyBytes));
            header.Write(bodyBytes);
            header.Write(Encoding.ASCII.GetBytes("MGFX"));
            header.Flush();

            return result.ToArray();
        }

        private static void WriteParameter(BinaryWriter writer, byte parameterClass, byte parameterType, string name, byte size)
        {
            writer.Write(parameterClass);
            writer.Write(parameterType);
            writer.Write(name);
            writer.Write(string.Empty);
            writer.Write(0);
            writer.Write(size);
            writer.Write(size);
            writer.Write(0);
            writer.Write(0);
        }

        /// <summary>
        /// FNV-1a: MonoGame caches effects by this key, so every shader needs its own.
        /// </summary>
        private static int Hash(byte[] bytes)
        {
            var hash = 2166136261;

            foreach (var b in bytes)
                hash = (hash ^ b) * 16777619;

            return (int)hash;
        }
    }
}
