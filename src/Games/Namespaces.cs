// Namespaces of the app's other games that the game scene imports; nothing of them is used here.
namespace FormationGame
{
}

namespace SharePreferce
{
}
