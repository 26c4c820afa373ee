using System;
using EVTEVO.StreamingAPI.Graph;

namespace EVTEVO.StreamingAPI.MFormats
{
  /// <summary>
  /// Everything a built graph offers its caller: controls, status, filter lookup by name and
  /// disposal. The live, dead and disposable graph managers all present it.
  /// </summary>
  internal interface IGraphManagerApi : IGraphControls, IGraphStatus, IFindFilter, IDisposable
  {
  }
}
