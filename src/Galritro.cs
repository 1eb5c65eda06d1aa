// AddUserPanelManagerとContentsUnlockedSceneManagerのusingが参照する名前空間
namespace Galritro.Serif.Data
{
}

namespace Galritro.Common
{
}
