// Part of the phone stand-in: what the phone shows over the app (alerts, sheets, prompts,
// photo and permission requests, toasts, the loading indicator) and the answers a person gives.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceStandIn
{
    public class Screen
    {
        private readonly List<Prompt> _prompts = new List<Prompt>();
        private readonly List<string> _toasts = new List<string>();

        /// <summary>The loading text on show, or null.</summary>
        public string Loading { get; set; }

        public IReadOnlyList<Prompt> Prompts { get { lock (_prompts) return _prompts.ToList(); } }

        /// <summary>Shows a prompt; the task ends with the answer given (null when dismissed).</summary>
        public Task<string> Ask(string kind, string title, string message, params string[] options)
        {
            var prompt = new Prompt(kind, title, message, options.Where(o => o != null).ToArray());
            lock (_prompts) _prompts.Add(prompt);
            return prompt.Answer.Task;
        }

        /// <summary>Answers the newest prompt; false when none is open.</summary>
        public bool Answer(string text)
        {
            Prompt prompt;
            lock (_prompts)
            {
                prompt = _prompts.LastOrDefault();
                if (prompt == null) return false;
                _prompts.Remove(prompt);
            }
            // The answer runs the awaiting code on the UI thread, as a tap does.
            Phone.MainThread.Invoke(() => prompt.Answer.TrySetResult(text));
            return true;
        }

        public void Toast(string text)
        {
            lock (_toasts) _toasts.Add(text);
        }

        /// <summary>The toasts shown since the last call.</summary>
        public List<string> TakeToasts()
        {
            lock (_toasts)
            {
                var shown = _toasts.ToList();
                _toasts.Clear();
                return shown;
            }
        }
    }

    public class Prompt
    {
        public Prompt(string kind, string title, string message, string[] options)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Options = options;
        }

        /// <summary>alert, confirm, sheet, prompt, photo or permission.</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public string[] Options { get; }
        public TaskCompletionSource<string> Answer { get; } = new TaskCompletionSource<string>();
    }
}
