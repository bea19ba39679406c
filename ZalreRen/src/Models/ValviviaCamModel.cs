namespace ZalreRen.Models
{
    /// <summary>
    /// One workshop video of a customer's vehicle. Base of ValviviaCamDetailViewModel. Plain data;
    /// Video_page is the page that plays the video.
    /// </summary>
    public class ValviviaCamModel
    {
        public string CarPlate { get; set; }

        public string CarName { get; set; }

        public string CarModel { get; set; }

        public string Date_recorded { get; set; }

        public string Dealership { get; set; }

        public string Video_page { get; set; }

        public string Embed_video { get; set; }
    }
}
