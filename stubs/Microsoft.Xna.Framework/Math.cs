// Stand-in for the XNA Framework 3.1: the math types that the game and Tools call, with XNA's
// conventions (row vectors, A * B applies A first).
using System;

namespace Microsoft.Xna.Framework {
    public enum PlayerIndex { One, Two, Three, Four }

    public static class MathHelper {
        public const float Pi = (float)Math.PI;
        public const float PiOver2 = (float)(Math.PI / 2);
        public static float ToRadians(float degrees) { return degrees * Pi / 180f; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public struct Point {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    /// <summary>
    /// This lacks XNA's Contains, Intersects and Offset members.
    /// </summary>
    public struct Rectangle {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }
        public Point Center { get { return new Point(X + Width / 2, Y + Height / 2); } }
    }

    /// <summary>
    /// This has no == or != operators, unlike XNA's Vector2.
    /// </summary>
    public struct Vector2 {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero { get { return new Vector2(); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public static Vector2 Normalize(Vector2 v) { float l = v.Length(); return new Vector2(v.X / l, v.Y / l); }
        public static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
    }

    /// <summary>
    /// This has no arithmetic operators, unlike XNA's Vector3; Add and Subtract take the place of +
    /// and -.
    /// </summary>
    public struct Vector3 {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 Subtract(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X); }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Normalize(Vector3 v) { float l = (float)Math.Sqrt(Dot(v, v)); return new Vector3(v.X / l, v.Y / l, v.Z / l); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector3 && (Vector3)obj == this; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
    }

    public struct Vector4 {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4 Zero { get { return new Vector4(); } }
    }

    public struct BoundingBox {
        public Vector3 Min, Max;
        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }
    }

    /// <summary>
    /// This offers only a few of XNA's factory methods, and it has no Invert or Transpose.
    /// </summary>
    public struct Matrix {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity { get { return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 }; } }
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } }

        public static Matrix CreateTranslation(Vector3 v) {
            Matrix m = Identity; m.M41 = v.X; m.M42 = v.Y; m.M43 = v.Z; return m;
        }
        public static Matrix CreateScale(float s) {
            Matrix m = Identity; m.M11 = m.M22 = m.M33 = s; return m;
        }
        public static Matrix CreateRotationX(float a) {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            Matrix m = Identity; m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationY(float a) {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            Matrix m = Identity; m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c; return m;
        }
        public static Matrix CreateRotationZ(float a) {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            Matrix m = Identity; m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c; return m;
        }
        /// <summary>Roll about Z, then pitch about X, then yaw about Y.</summary>
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) {
            return CreateRotationZ(roll) * CreateRotationX(pitch) * CreateRotationY(yaw);
        }
        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up) {
            Vector3 z = Vector3.Normalize(Vector3.Subtract(position, target));
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix {
                M11 = x.X, M12 = y.X, M13 = z.X, M21 = x.Y, M22 = y.Y, M23 = z.Y, M31 = x.Z, M32 = y.Z, M33 = z.Z,
                M41 = -Vector3.Dot(x, position), M42 = -Vector3.Dot(y, position), M43 = -Vector3.Dot(z, position), M44 = 1
            };
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far) {
            float yScale = 1f / (float)Math.Tan(fieldOfView / 2);
            return new Matrix {
                M11 = yScale / aspectRatio, M22 = yScale, M33 = far / (near - far), M34 = -1, M43 = near * far / (near - far)
            };
        }

        public static Matrix operator *(Matrix a, Matrix b) {
            float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix {
                M11 = r[0], M12 = r[1], M13 = r[2], M14 = r[3], M21 = r[4], M22 = r[5], M23 = r[6], M24 = r[7],
                M31 = r[8], M32 = r[9], M33 = r[10], M34 = r[11], M41 = r[12], M42 = r[13], M43 = r[14], M44 = r[15]
            };
        }
        private float[] ToArray() {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }
    }
}
