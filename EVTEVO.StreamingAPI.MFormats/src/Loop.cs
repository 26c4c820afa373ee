/*
 * Declares an internal class with no members, so it holds no state or behavior.
 */
namespace EVTEVO.StreamingAPI.MFormats
{
  internal class Loop
  {
  }
}
