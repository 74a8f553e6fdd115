/*
 * Direction for choosing a result: best is 1, worst is 2.
 */
namespace ElnoNia
{
    public enum EResultDir
    {
        Best = 1,
        Worst = 2,
    }
}
