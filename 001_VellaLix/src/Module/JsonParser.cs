/*
 * Declares the public JsonParser class, which has no fields or methods.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using Newtonsoft.Json;

namespace VellaLix.Module
{
    public class JsonParser
    {

    }
}
