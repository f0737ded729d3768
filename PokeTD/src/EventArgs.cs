/*
 * Event argument types that carry no data; each one only gives a particular game event its own
 * handler signature.
 */
using System;

namespace PokeTD
{
    public class CreepEventArgs : EventArgs
    {
        public CreepEventArgs()
        {
        }
    }

    public class WaveEventArgs : EventArgs
    {
    }

    public class MenuItemEventArgs : EventArgs
    {
    }

    public class ClickedEventArgs : EventArgs
    {
    }

    public class DashboardButtonEventArgs : EventArgs
    {
    }

    public class TowerBuyTableEntryEventArgs : EventArgs
    {
    }

    public class BeginBuyTowerEventArgs : EventArgs
    {
    }

    public class TowerCreatedEventArgs : EventArgs
    {
    }

    public class GameBeatenEventArgs : EventArgs
    {
    }

    public class GameLostEventArgs : EventArgs
    {
    }
}
