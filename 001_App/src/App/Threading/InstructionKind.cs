namespace App.Threading
{
    /// <summary>
    /// The operator family FormulaCompiler.Compile puts an operator token in.
    /// </summary>
    public enum InstructionKind
    {
        None = 0,
        Logical = 1,
        Arithmetic = 2,
        Comparison = 3,
        Bitwise = 4,
        Conditional = 5,
        Assignment = 6
    }
}
