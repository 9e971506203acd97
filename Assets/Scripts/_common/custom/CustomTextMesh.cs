/*
 * In edit and play mode, zeroes the TextMesh font size and copies the inspector's order-in-layer
 * onto the MeshRenderer's sorting order.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomTextMesh : MonoBehaviour {
    [SerializeField] private int OrderInLayer = 0;

    private MeshRenderer mesh;

    private void Start() {
        mesh = gameObject.GetComponent<MeshRenderer>();
        GetComponent<TextMesh>().fontSize = 0;

        if (mesh != null) {
            mesh.sortingOrder = OrderInLayer;
        }
    }

    private void OnValidate() {
        GetComponent<TextMesh>().fontSize = 0;
        // mesh is only assigned in Start, so inspector edits made before Start do not change the
        // sorting order.
        if (mesh != null) {
            mesh.sortingOrder = OrderInLayer;
        }
    }
}
