/*
 * Declares NVVariableView as an empty class with no members or behaviour.
 */
using System.Windows.Controls;
using System.Windows;

namespace Moneylender3
{
    public class NVVariableView
    {
    }
}
