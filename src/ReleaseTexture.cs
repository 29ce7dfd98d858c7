using UnityEngine;
public class ReleaseTexture : MonoBehaviour {
    /// <summary>
    /// Destroying the object does not free the texture it shows, so the main texture is destroyed
    /// here, read through the shared material so that no copy of the material is made.
    /// </summary>
    private void OnDestroy() {
        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        if (mr){
            Destroy(mr.sharedMaterial.mainTexture);
        }
    }
}
