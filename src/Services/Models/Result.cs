namespace AlviVan.Services.Models
{
    public class Result<T> : IResult<T>
    {
        public Result(ResponseType responseType, string message, T value = default(T))
        {
            Info = new ResultInfo { ResponseType = responseType, Message = message };
            Value = value;
        }

        public bool Succeeded => Info.ResponseType == ResponseType.OK;

        public ResultInfo Info { get; }

        public T Value { get; }
    }
}
