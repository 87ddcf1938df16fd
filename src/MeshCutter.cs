using System.Collections.Generic;
using UnityEngine;

public class MeshCutter : MonoBehaviour
{
    [SerializeField] private List<MeshRenderer> meshes;
    [SerializeField] private List<MeshRenderer> meshesUnshadow;
    [SerializeField] private List<Collider>  removeColliders;
   ///<summary>
   /// Отрезать все меши, которые не видны, сделать меши, как не проецирующие тени, отключить коллайдеры
   /// </summary>
    public void CutMesh()
    {
        foreach (var item in meshes)
        {
            item.gameObject.SetActive(false);
        }
        foreach (var item in meshesUnshadow)
        {
            item.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        foreach (var item in removeColliders)
        {
            item.enabled = false;
        }
      

    }
}
