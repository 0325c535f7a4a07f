/*
 * Wraps a typed Wim response payload under the serialized "response" member.
 */
using System.Runtime.Serialization;

namespace TELDERIA.Server.Wim
{	
	[DataContract]
	public class WimGenericResponse<TResponse> where TResponse:WimResponseBase
	{
		[DataMember(Name = "response")] public TResponse Response;
	}
}
