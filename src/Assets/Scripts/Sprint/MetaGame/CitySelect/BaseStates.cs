public enum BaseStates
{
    None,
    NotConnected,
    LockedCantUpgrade,
    LockedCanUpgrade,
    ConnectedNotMaxUpgrades,
    ConnectedCanUpgrade,
    ConnectedMaxUpgrades
}
