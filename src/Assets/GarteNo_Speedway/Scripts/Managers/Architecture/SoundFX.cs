public enum SoundFX
{
    Swipe,
    Ding,
    Rev,
    Reveal,
    TokenTick,
    FireWorks,
    OneStar,
    TwoStar,
    ThreeStar,
    Defeated,
    PlayButtonForward,
    PlayButtonBackward
}
