/*
 * Outcome contracts: a success flag plus ResultInfo, optionally carrying a typed value.
 */
namespace AlviVan.Services.Models
{
    public interface IResult
    {
        bool Succeeded { get; }

        ResultInfo Info { get; }
    }

    /// <summary>
    /// Covariant out T lets an IResult&lt;string&gt; stand where IResult&lt;object&gt; is expected.
    /// </summary>
    public interface IResult<out T> : IResult
    {
        T Value { get; }
    }
}
