/// <summary>
/// Shared value sets; WeaponType travels as an int in RPCs, so its member order must match on every
/// client.
/// </summary>
public enum PlayerTeam { None, Red, Blue }
public enum GameMode { Deathmatch, TDM, CaptureTheFlag }
public enum WeaponType { Gun, FireBall, RocketControl, Rocket, Mine, Bomb, MegaLaser, NoWeapon }
public enum menuPage { Menu, SelectInput, Multiplayer, Options, Garage, Shop, Exit }
public enum MatchPage { NextStep, ServerList, GameMode, Lobby }
public enum SyncViewTarget { All, Others, OtherUnreliable }
