/*
 * Display statuses for listed loans, stored in one byte. Declaration order fixes their values,
 * with Shorted as zero.
 */
using MoneylenderEntities3;

namespace MoneylenderEntities3.ListOfLoans
{
    public enum LoanDisplayStatus: byte
    {
        Shorted,
        Satisfied,
        Denied,
        Application,
        Current,
        Due,
        Late,
        L30,
        L60,
        L90,
        Severe
    }
}
