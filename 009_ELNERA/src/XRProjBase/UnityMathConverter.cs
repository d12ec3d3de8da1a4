/*
 * Converts Unity Vector2, Vector3, Quaternion and Matrix4x4 values to and from JSON objects with
 * named float fields for Newtonsoft.Json. WriteJson copies each component into a JObject, and
 * ReadJson loads one back and builds the type the serializer asks for. CanConvert accepts exactly
 * the four types in _componentTypes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

namespace ELNERA.XRProjBase
{
	public class UnityMathConverter : JsonConverter
	{
		private static UnityMathConverter _instance;
		public static UnityMathConverter Instance
		{
			get
			{
				// Created on first access; every later access returns the same converter.
				if (_instance == null)
				{
					_instance = new UnityMathConverter();
				}

				return _instance;
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			JObject jo = new JObject();

			if (value is Vector3 vector3)
			{
				jo.Add("x", vector3.x);
				jo.Add("y", vector3.y);
				jo.Add("z", vector3.z);
			}
			else if(value is Vector2 vector2)
			{
				jo.Add("x", vector2.x);
				jo.Add("y", vector2.y);
			}
			else if (value is Quaternion quat)
			{
				jo.Add("x", quat.x);
				jo.Add("y", quat.y);
				jo.Add("z", quat.z);
				jo.Add("w", quat.w);
			}
			else if(value is Matrix4x4 matrix4x4)
			{
				for(int row = 0; row < 4; ++row)
				{
					for(int column = 0; column < 4; ++column)
					{
						// Keys are "m" plus the row digit then the column digit, so row 1, column
						// 3 gives "m13"; ReadMatrix reads the same sixteen keys.
						jo.Add($"m{row}{column}", matrix4x4[row, column]);
					}
				}
			}

			// A value of any other type is written as an empty object.
			jo.WriteTo(writer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JObject jo = JObject.Load(reader);

			if(objectType == typeof(Matrix4x4))
			{
				return ReadMatrix(jo);
			}

			// x and y are read first because all three non-matrix types need them, and z only
			// after Vector2 returns, so Vector2 JSON needs no z.
			float x = (float)jo["x"];
			float y = (float)jo["y"];
			if (objectType == typeof(Vector2))
			{
				return new Vector2(x, y);
			}

			float z = (float)jo["z"];
			if(objectType == typeof(Vector3))
			{
				return new Vector3(x, y, z);
			}

			if(objectType == typeof(Quaternion))
			{
				return new Quaternion(x, y, z, (float)jo["w"]);
			}

			return null;
		}

		private Matrix4x4 ReadMatrix(JObject obj)
		{
			// All sixteen entries are overwritten below.
			Matrix4x4 matrix4x4 = Matrix4x4.identity;

			for (int row = 0; row < 4; ++row)
			{
				for (int column = 0; column < 4; ++column)
				{
					matrix4x4[row, column] = (float)obj[$"m{row}{column}"];
				}
			}

			return matrix4x4;
		}

		public override bool CanConvert(Type objectType)
		{
			foreach(Type componentType in _componentTypes)
			{
				if(componentType == objectType)
				{
					return true;
				}
			}

			return false;
		}

		private readonly Type[] _componentTypes = { typeof(Vector3), typeof(Vector2), typeof(Quaternion), typeof(Matrix4x4) };

		public override bool CanRead => true;
		public override bool CanWrite => true;
	}
}
