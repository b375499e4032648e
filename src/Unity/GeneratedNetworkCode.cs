/*
 * Writes a TransformState to a network stream as time, position and rotation and reads it back;
 * the reader's object initializer consumes values in that written order, so both methods must
 * change together.
 */
using UnityEngine;
using UnityEngine.Networking;
using DG.Tweening;

namespace Unity
{
	public class GeneratedNetworkCode
	{
		public static void _WriteTransformState_None(NetworkWriter writer, TransformState value)
		{
			writer.Write(value.Time);
			writer.Write(value.Position);
			writer.Write(value.Rotation);
		}

		public static TransformState _ReadTransformState_None(NetworkReader reader)
		{
			return new TransformState
			{
				Time = reader.ReadSingle(),
				Position = reader.ReadVector3(),
				Rotation = reader.ReadQuaternion(),
			};
		}
	}
}
