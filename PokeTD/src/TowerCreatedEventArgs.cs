/*
 * Delegate for tower-created handlers, which also receive the created Tower directly.
 */
namespace PokeTD
{
    public delegate void TowerCreatedEventHandler(object sender, TowerCreatedEventArgs e, Tower createdTower);
}
