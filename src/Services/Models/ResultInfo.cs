namespace AlviVan.Services.Models
{
    public class ResultInfo
    {
        public ResponseType ResponseType { get; set; }

        public string Message { get; set; }
    }
}
