/*
 * Shared base for simple models: a title, details text and a numeric Id.
 */
namespace PridaRio
{
    public class BaseModel
    {
        public BaseModel()
        {
        }

        public string Title { get; set; }
        public string Details { get; set; }
        public int Id { get; set; }
    }
}
