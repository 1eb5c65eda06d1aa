using UnityEngine;

/// <summary>
/// リソースDL中に表示するグロサリーレイヤー。進捗の表示はMainSceneManagerが行う
/// </summary>
public class GlossaryLayerManager : MonoBehaviour
{
}
