namespace PokeTD
{
    public enum DashboardState
    {
        BuyTower = 0,
        UpgradeTower = 1,
        none = 2,
    }
}
