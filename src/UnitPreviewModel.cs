/*
 * Marks a placement preview as valid or invalid by swapping the materials of its meshes. It also
 * counts colliders on the units layers that touch it, which sets Overlapping.
 */
using UnityEngine;

public class UnitPreviewModel : MonoBehaviour {
    [SerializeField] private Material validMaterial;
    [SerializeField] private Material invalidMaterial;
    
    [SerializeField] private LayerMask unitsLayer;
    [SerializeField] private MeshRenderer rangeMeshRenderer;

    private MeshRenderer[] meshes;

    public bool Overlapping { get; private set; }
    private int overlappedUnits;

    // Start is called before the first frame update
    void Start() {
        meshes = GetComponentsInChildren<MeshRenderer>();
    }

    private void SetMaterial(Material targetMaterial) {
        foreach (var item in meshes) {
            // The range indicator keeps its own material.
            if (item == rangeMeshRenderer) {
                continue;
            }
            
            // Renderer.materials returns a copy, so the edited array is assigned back below.
            var materials = item.materials;
            for (var i = 0; i < materials.Length; i++) {
                materials[i] = targetMaterial;
            }

            item.materials = materials;
        }
    }

    public void SetValid() {
        SetMaterial(validMaterial);
    }

    public void SetInvalid() {
        SetMaterial(invalidMaterial);
    }
    
    private void OnTriggerEnter(Collider other) {
        // Tests this collider's layer bit against the mask.
        if (((1 << other.gameObject.layer) & unitsLayer) != 0) {
            // A counter is used rather than a flag because several units can overlap at once:
            // entering two and leaving one leaves 1, which still counts as overlapping.
            Overlapping = ++overlappedUnits > 0;
        }
    }

    private void OnTriggerExit(Collider other) {
        if (((1 << other.gameObject.layer) & unitsLayer) != 0) {
            Overlapping = --overlappedUnits > 0;
        }
    }
}
