/*
 * Evaluates a placeholder expression with the shared formula compiler and supplies each name's
 * value from a PropertyBag. FormatUtilities.FormatTemplateValue creates one of these per
 * placeholder and then tries to parse the result as a long. A name with no value stays as its own
 * text, and PlaceholderValue entries are evaluated through the Localizer.
 */
using System;
using App.Core;
using App.Threading;
using Core;

namespace Sessions
{
    /// <summary>
    /// 计算占位符表达式，并用取值表中的值替换其中的名称
    /// </summary>
    internal sealed class PlaceholderTranslator : FormulaEvaluatorBase
    {
        private PropertyBag settings;
        private Localizer formatter;

        public PropertyBag Settings()
        {
            return settings;
        }

        private void SetSettings(PropertyBag value)
        {
            settings = value;
        }

        public Localizer Formatter()
        {
            return formatter;
        }

        private void SetFormatter(Localizer value)
        {
            formatter = value;
        }

        public PlaceholderTranslator(PropertyBag settings, Localizer formatter)
        {
            // A null bag leaves settings null, so TranslateValue returns every name unchanged.
            if (settings != null)
            {
                this.SetSettings(settings);
            }
            this.SetFormatter(formatter);
        }

        public string Translate(string expression)
        {
            // An empty expression and any exception during evaluation both give an empty string.
            if (0 < expression.Length)
            {
                try
                {
                    return this.Evaluate((FormulaParserBase)FormulaCompiler.Instance(), expression);
                }
                catch (Exception)
                {
                }
            }
            return string.Empty;
        }

        protected override string TranslateValue(string name)
        {
            if (this.Settings() != null)
            {
                object value = this.Settings().GetValue(name);
                if (value == null)
                {
                    return name;
                }
                PlaceholderValue placeholder = value as PlaceholderValue;
                // Without a formatter, a PlaceholderValue falls through to its ToString instead.
                if (placeholder != null && this.Formatter() != null)
                {
                    return placeholder.Evaluate(this.Formatter(), this.Settings()).ToString();
                }
                return value.ToString();
            }
            return name;
        }
    }
}
