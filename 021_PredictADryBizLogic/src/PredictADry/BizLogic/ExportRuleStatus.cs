namespace PredictADry.BizLogic
{
    /// <summary>
    /// A rule that a loss fails before it can be exported: its code, the item it is about (parent id and type) and the
    /// module that mends it.
    /// </summary>
    public class ExportRuleStatus
    {
        public string TextCode { get; set; }

        public string ParentId { get; set; }

        public string ParentType { get; set; }

        public string ModuleRedirect { get; set; }
    }
}
