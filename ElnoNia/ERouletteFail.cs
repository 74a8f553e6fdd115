/*
 * Why a roulette action fails: roulette ended or count exhausted.
 */
using IntMath;

namespace ElnoNia
{
    public enum ERouletteFail : int
    {
        Null,
        RouletteEnded,
        CountExhaust,
    }
}
