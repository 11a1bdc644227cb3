/*
 * Defines a two-value comparison choice between equality and inequality.
 */
namespace Core.Objects.Scripts.VariableScripts
{
    public enum Operator
    {
        Equals,
        DoesNotEqual
    }
}
