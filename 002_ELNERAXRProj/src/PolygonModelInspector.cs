/*
 * Inspector for a polygon model. It forwards the base point inspector's get, set, insert, remove
 * and bulk operations to the first selected target's point list, and its Refresh hook rebuilds
 * that target's mesh. A CenterPivot button moves the pivot to the centre of the mesh bounds. It
 * shifts every point by the opposite offset and moves the transform by the same offset in world
 * space, so the shape stays where it was. The shift is registered as an undoable command.
 */
using System.Collections.Generic;
using ELNERA.BaseUnity;
using ELNERA.XRProjBase;
using UnityEngine;

namespace ELNERA.XRProj
{
	[InspectorFor(typeof(PolygonModel))]
	[DefaultExecutionOrder(-100)]
	public class PolygonModelInspector : GenericPointInspector<PolygonModel>
	{
		/// <summary>
		/// Three is the smallest point count that encloses an area.
		/// </summary>
		protected override int MinPointCount { get => 3; }

		protected override void Internal_Build()
		{
			// The button's predicate depends on whether the selected object's GameObject is active
			// in the hierarchy.
			AddProperty(new ButtonProperty("CenterPivot", CenterPivot, a => InstanceIsActive(a)));
			base.Internal_Build();
		}

		private bool InstanceIsActive(object instance)
		{
			GameObject go = Cast(instance).gameObject;
			return go.activeInHierarchy;
		}

		private void CenterPivot()
		{
			var points = FirstTarget.Points;
			var target = FirstTarget.transform;

			// The centre is read once, in local space, before any move, so undo subtracts exactly
			// what redo added. For points (0,0,0), (2,0,0) and (2,0,2) it is (1,0,1), and the
			// points become (-1,0,-1), (1,0,-1) and (1,0,1).
			Vector3 center = FirstTarget.GetComponent<MeshFilter>().sharedMesh.bounds.center;
			void Move(Vector3 move)
			{
				for (int i = 0; i < points.Count; i++)
				{
					FirstTarget.EditPoint(i, points[i] - move);
				}

				// The local offset is rotated and scaled into world space: centre (1,0,0) on an unscaled
				// object turned 90 degrees about Y moves the pivot 1 along world -Z.
				target.position += target.TransformVector(move);
				FirstTarget.UpdateMesh();
			}
			// Redo shifts the points by minus the centre and moves the transform forward; undo
			// applies the negated offset, restoring both.
			_undo.AddCommand(() => Move(center), () => Move(-center), true);
		}


		protected override int GetPointCount()
		{
			return FirstTarget.Points.Count;
		}

		protected override Vector3 GetPoint(int index)
		{
			return FirstTarget.Points[index];
		}

		protected override void SetPoint(int index, Vector3 point)
		{
			FirstTarget.EditPoint(index, point);
		}

		protected override void InsertPoint(int index, Vector3 point)
		{
			FirstTarget.InsertPoint(index, point);
		}

		protected override void RemovePoint(int index)
		{
			FirstTarget.RemovePoint(index);
		}

		protected override IReadOnlyList<Vector3> GetPoints()
		{
			return FirstTarget.Points;
		}

		protected override void SetPoints(IEnumerable<Vector3> points)
		{
			FirstTarget.SetPoints(points);
		}

		protected override void Refresh()
		{
			FirstTarget.UpdateMesh();
		}
	}
}
