/*
 * Panel states: none, choosing a tower to buy, or acting on a placed tower.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PokeTD
{
    // Zustand der Tauschhandeltabelle
    public enum DashboardState
    {
        BuyTower,
        none,
        UpgradeTower
    }
}
