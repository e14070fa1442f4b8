using System.Collections;
using UnityEngine;

/// <summary>
/// Points the materials of loaded renderers at this build's shaders of the same name.
/// </summary>
public class MaterialUpdater
{
    public IEnumerator UpdateDeprecatedMaterials()
    {
        yield return null;
        foreach (MeshRenderer meshRenderer in Object.FindObjectsOfType<MeshRenderer>())
        {
            if (meshRenderer.sharedMaterial != null && meshRenderer.sharedMaterial.shader != null)
            {
                meshRenderer.sharedMaterial.shader = Shader.Find(meshRenderer.sharedMaterial.shader.name);
            }
        }
    }
}
