public interface IChargeDeficiencyPrompt
{
}
