// Stand-in for TextMeshPro (TMPro): TMP_FontAsset, a font asset holding its shared material (a plain asset object here).
using UnityEngine;

namespace TMPro
{
    public abstract partial class TMP_Asset : Object
    {
        public Material material;
    }

    public partial class TMP_FontAsset : TMP_Asset
    {
    }
}
