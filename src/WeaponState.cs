/// <summary>
/// Four plain enums naming states: ammo, behaviour choice, movement and turning direction.
/// </summary>
public enum WeaponState { HasAmmo, NoAmmo }
public enum Brain { Attack, GetNearWeapon, GoAway }
public enum GoState { Stop, Go }
public enum Rot { None, Left, Right }
