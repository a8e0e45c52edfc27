/*
 * Declares the contract for opening a stream for a location string.
 */
namespace EVVEVAN.WCMS.Web.Mvc.IO.Contract
{
  public interface IJsonStreamProvider
  {
    System.IO.Stream GetStream(string location);
  }
}
