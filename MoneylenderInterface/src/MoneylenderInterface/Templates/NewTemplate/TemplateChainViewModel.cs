using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates.NewTemplate
{
    /// <summary>
    /// One template or report chained to the new template, as the chaining page lists it: its
    /// display text and the chain record it stands for.
    /// </summary>
    public class TemplateChainViewModel
    {
        public string Display { get; set; }

        public object ForRecord { get; set; }

        public void Initialise(TemplateChain chain)
        {
            ForRecord = chain;
        }

        public override string ToString() => Display;
    }
}
