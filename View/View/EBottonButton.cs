/*
 * Enum naming five bottom buttons, numbered 0 (Event) to 4 (Tournament).
 */
using IntMath;
using CyroZa;


namespace View
{
    public enum EBottonButton
    {
        Event,
        TV,
        Battle,
        Sociality,
        Tournament
    }
}
