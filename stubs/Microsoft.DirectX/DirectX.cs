// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX): the vectors, the 2-D
// matrices that a sprite applies, and the exception the game catches.
namespace Microsoft.DirectX
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	public struct Vector2
	{
		public float X, Y;

		public static readonly Vector2 Empty = new Vector2();

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public static readonly Vector3 Empty = new Vector3();

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}

	// A 2-D affine matrix in DirectX's row-vector order: (x, y) becomes
	// (x*M11 + y*M21 + M41, x*M12 + y*M22 + M42).
	public struct Matrix
	{
		private float M11, M12, M21, M22, M41, M42;

		private Matrix(System.Drawing.Drawing2D.Matrix m)
		{
			float[] e = m.Elements;
			M11 = e[0];
			M12 = e[1];
			M21 = e[2];
			M22 = e[3];
			M41 = e[4];
			M42 = e[5];
			m.Dispose();
		}

		// Depth is not drawn here, so z is dropped.
		public static Matrix Translation(float x, float y, float z)
		{
			System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
			m.Translate(x, y);
			return new Matrix(m);
		}

		// Scaling about scalingCenter (its axes turned by scalingRotation), then
		// rotation about rotationCenter, then translation; angles in radians.
		public static Matrix Transformation2D(Vector2 scalingCenter, float scalingRotation, Vector2 scaling,
			Vector2 rotationCenter, float rotation, Vector2 translation)
		{
			float toDegrees = (float)(180 / Math.PI);
			System.Drawing.Drawing2D.Matrix m = new System.Drawing.Drawing2D.Matrix();
			m.Translate(-scalingCenter.X, -scalingCenter.Y, MatrixOrder.Append);
			m.Rotate(-scalingRotation * toDegrees, MatrixOrder.Append);
			m.Scale(scaling.X, scaling.Y, MatrixOrder.Append);
			m.Rotate(scalingRotation * toDegrees, MatrixOrder.Append);
			m.Translate(scalingCenter.X, scalingCenter.Y, MatrixOrder.Append);
			m.RotateAt(rotation * toDegrees, new PointF(rotationCenter.X, rotationCenter.Y), MatrixOrder.Append);
			m.Translate(translation.X, translation.Y, MatrixOrder.Append);
			return new Matrix(m);
		}

		internal System.Drawing.Drawing2D.Matrix ToDrawing()
		{
			return new System.Drawing.Drawing2D.Matrix(M11, M12, M21, M22, M41, M42);
		}
	}

	public class DirectXException : Exception
	{
	}
}
