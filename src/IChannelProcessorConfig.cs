namespace SelsaRo.AIF.MOM.MOMChannelProcessor
{
    /// <summary>
    /// 处理器设计时插件接口: builds or edits a processor's runtime-args XML from its design-time args
    /// </summary>
    public interface IChannelProcessorConfig
    {
        string Configure(string sChannelID, string sDesigntimeArg);

        string Modify(string sChannelID, string sDesigntimeArg, string sRuntimeArg);
    }
}

namespace SelsaRo.AIF.MOM.MOMChannelProcessor.Services
{
}
