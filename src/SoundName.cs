public enum SoundName
{
    Explosion,
    LaserStart,
    LaserMoving,
    LaserDealDamage,
    LaserEnd,
    VirusDead,
    VirusMove,
    MainTheme,
    ButtonUI
}
