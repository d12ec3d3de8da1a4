/*
 * Exception that marks which presentation task failed, with an optional inner exception carrying
 * the cause.
 */
using System;

namespace ELNERA.XRPlatform
{
	public class PresentationTaskException : Exception
	{
		public PresentationTaskId Id { get; }

		public PresentationTaskException(PresentationTaskId id)
			: base($"Failed Loading Presentation. Task={id}")
		{
			Id = id;
		}
		
		public PresentationTaskException(PresentationTaskId id, Exception innerException)
			: base($"Failed Loading Presentation. Task={id}", innerException)
		{
			Id = id;
		}
	}
}
