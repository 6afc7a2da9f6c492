/*
 * An invisible UI graphic that can still catch touches, because its material, vertex and mesh
 * rebuilds are ignored or emptied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DradaVia.UI {
	public class NonDrawingGraphic : Graphic
	{
		public override void SetMaterialDirty() {
		}

		public override void SetVerticesDirty() {
		}

		/// Probably not necessary since the chain of calls `Rebuild()`->`UpdateGeometry()`->`DoMeshGeneration()`->`OnPopulateMesh()` won't happen; so here really just as a fail-safe.
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}
}
