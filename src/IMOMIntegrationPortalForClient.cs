using System.Data;

namespace SelsaRo.AIF.MOM.MOMIntegrationPortal
{
    /// <summary>
    /// AIF门户接口, handed in by the host program. Each call returns null on failure, and GetError
    /// tells why the named method failed.
    /// </summary>
    public interface IMOMIntegrationPortalForClient
    {
        DataSet GetChannelProcessorTypes();

        DataSet GetChannelProcessors(int iProcessorTypeID);

        DataSet GetChannelProcessor(string sProcessorID);

        string GetError(string methodName);
    }
}
