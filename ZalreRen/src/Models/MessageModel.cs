/*
 * Chat message data; ChatTemplateSelector compares UserId with App.UserId and Type with the image
 * message type to pick its cell.
 */
using System;
namespace ZalreRen.Models
{
    public class MessageModel
    {
        public string Text { get; set; }
        public string User { get; set; }
        public string Date { get; set; }
        public string UserId { get; set; }
        public int Type { get; set; }

        public string MediaPath { get; set; }
    }
}
