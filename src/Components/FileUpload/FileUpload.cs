/*
 * Renders a file picker made of a hidden InputFile, a styled drop zone with a select button, and a
 * list of chosen files with thumbnails, per-file errors and a progress percentage. After the first
 * render it imports a JS module and registers the drop zone and input ids with a .NET reference,
 * so the script can call the drag callbacks and open the picker; DisposeAsync releases all three
 * handles. HandleFileSelected caps, checks and previews each chosen file, then appends the batch
 * to UploadedFiles and notifies the parent. Thumbnails are kept as data URLs keyed by file name,
 * and all styling comes from CssBuilder strings rebuilt on each render.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;

namespace RalvoVio.UI.Components.FileUpload
{
    public class FileUpload : RalvoVio.UI.Components.Base.ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Tailwind height and width classes for the default upload icon, chosen by the Size
        /// parameter.
        /// </summary>
        private static readonly Dictionary<Size, string> IconSizeClasses = new()
        {
            [Size.Xs] = "h-8 w-8",
            [Size.Sm] = "h-10 w-10",
            [Size.Md] = "h-12 w-12",
            [Size.Lg] = "h-14 w-14",
            [Size.Xl] = "h-16 w-16"
        };

        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

        /// <summary>
        /// With UploadedFiles this pair supports two-way binding: the component changes the list it
        /// was given in place and passes that same instance back.
        /// </summary>
        [Parameter] public EventCallback<List<UploadedFileInfo>> UploadedFilesChanged { get; set; }
        [Parameter] public List<UploadedFileInfo> UploadedFiles { get; set; } = new();

        /// <summary>
        /// When false, each new selection replaces the whole list instead of adding to it.
        /// </summary>
        [Parameter] public bool Multiple { get; set; } = true;
        [Parameter] public string Accept { get; set; } = string.Empty;
        /// <summary>
        /// Null means no cap. The cap counts files already listed plus new ones, rejected ones
        /// included.
        /// </summary>
        [Parameter] public int? MaxFiles { get; set; }
        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes. Larger files still join the list, but they carry an
        /// error message.
        /// </summary>
        [Parameter] public long MaxFileSize { get; set; } = 10 * 1024 * 1024;
        [Parameter] public Size Size { get; set; } = Size.Md;
        [Parameter] public string Width { get; set; } = string.Empty;
        [Parameter] public string Label { get; set; } = string.Empty;
        [Parameter] public string DropText { get; set; } = string.Empty;
        [Parameter] public string HintText { get; set; } = string.Empty;
        [Parameter] public RenderFragment? UploadIconContent { get; set; }
        [Parameter] public bool ShowPreview { get; set; } = true;
        [Parameter] public bool ShowProgress { get; set; } = true;

        [Parameter] public EventCallback<List<UploadedFileInfo>> OnFilesSelected { get; set; }
        [Parameter] public EventCallback<UploadedFileInfo> OnFileRemoved { get; set; }

        /// <summary>
        /// Runs only after the size and type checks pass; returning false marks the file "File non
        /// valido".
        /// </summary>
        [Parameter] public Func<IBrowserFile, Task<bool>>? ValidateFile { get; set; }

        [Parameter] public string ErrorMessage { get; set; } = string.Empty;
        [Parameter] public string HelperText { get; set; } = string.Empty;
        [Parameter] public bool ShowValidationIcon { get; set; } = true;
        [Parameter] public bool Required { get; set; } = false;

        /// <summary>
        /// Falls back to a generated "tc-input-" plus 32 hex digits, cached in _generatedId so the
        /// id stays stable across renders. This matters because the script is registered with it
        /// only once.
        /// </summary>
        protected string InputId => string.IsNullOrWhiteSpace(Id) ? _generatedId ??= $"tc-input-{Guid.NewGuid():N}" : Id;

        /// <summary>
        /// Data URLs of generated thumbnails keyed by file name. GetFilePreview reads them and
        /// RemoveFile drops them.
        /// </summary>
        private Dictionary<string, string> _filePreviewUrls = new();
        /// <summary>
        /// Set only by the script-invoked drag callbacks; it switches the drop zone and icon to the
        /// primary colour.
        /// </summary>
        private bool IsDragging { get; set; }
        /// <summary>
        /// Derived from InputId, so the drop zone and the input it serves always share one suffix.
        /// </summary>
        private string DropZoneId => "dropzone-" + InputId;
        private InputFile? InputFileReference { get; set; }

        // JS interop fields
        private IJSObjectReference? _module;
        /// <summary>
        /// Lets the imported script call the JSInvokable drag methods; it is disposed in
        /// DisposeAsync.
        /// </summary>
        private DotNetObjectReference<FileUpload>? _dotNetHelper;
        private string? _generatedId;
        /// <summary>
        /// Object returned by initializeFileUpload. Its own dispose is called before the reference
        /// is released.
        /// </summary>
        private IJSObjectReference? _fileUploadInstance;

        /// <summary>
        /// Any non-blank ErrorMessage counts as invalid, whatever the files are.
        /// </summary>
        protected bool IsInvalid => !string.IsNullOrWhiteSpace(ErrorMessage);
        /// <summary>
        /// Valid needs no component error and at least one listed file, even if that file carries
        /// its own error message.
        /// </summary>
        protected bool IsValid => !IsInvalid && UploadedFiles.Any();
        /// <summary>
        /// False only when there is no error message and the list is empty; then no validation
        /// padding is added.
        /// </summary>
        protected bool ShouldShowValidationState => IsInvalid || IsValid;

        /// <summary>
        /// Width, when given, replaces the default w-full.
        /// </summary>
        protected string ComputedContainerClass => new CssBuilder()
            .AddClass("relative")
            .AddClass("flex flex-col")
            .AddClass(Width, !string.IsNullOrEmpty(Width))
            .AddClass("w-full", string.IsNullOrEmpty(Width))
            .AddClass(Class)
            .Build();

        protected string ComputedLabelClass => new CssBuilder()
            .AddClass("block text-sm font-medium text-neutral-700 dark:text-neutral-300 mb-2")
            .Build();

        protected string ComputedDropZoneClass
        {
            get
            {
                // Several sets can apply together; dragging with an error adds both the primary
                // and the error classes. When Disabled, only the disabled set applies, and when
                // ReadOnly alone, only the read-only set applies.
                var isError = !string.IsNullOrWhiteSpace(ErrorMessage);

                var classBuilder = new CssBuilder()
                    .AddClass("flex flex-col rounded-lg border-2 border-dashed transition-all cursor-pointer relative")
                    .AddClass("p-4")
                    .AddClass("focus:outline-none focus:ring-1 focus:ring-offset-0")
                    .AddClass("border-neutral-300 bg-neutral-50 hover:border-primary-400 hover:bg-primary-50 dark:border-neutral-700 dark:bg-neutral-900 dark:hover:border-primary-500 dark:hover:bg-neutral-800", !Disabled && !ReadOnly && !IsDragging && !isError)
                    .AddClass("border-primary-500 bg-primary-50 dark:border-primary-400 dark:bg-primary-950", IsDragging && !Disabled && !ReadOnly)
                    .AddClass("border-error-500 focus:!ring-error-500 focus:!border-error-500 bg-error-50 dark:border-error-600 dark:bg-error-950", IsInvalid && !Disabled && !ReadOnly)
                    .AddClass("border-success-500 focus:!ring-success-500 focus:!border-success-500 bg-success-50 dark:border-success-600 dark:bg-success-950", IsValid && !Disabled && !ReadOnly)
                    .AddClass("border-neutral-200 bg-neutral-100 cursor-not-allowed dark:border-neutral-800 dark:bg-neutral-900", Disabled)
                    .AddClass("border-neutral-200 bg-white cursor-default dark:border-neutral-700 dark:bg-neutral-900", ReadOnly && !Disabled)
                    .AddClass(Required ? "required" : string.Empty);

                // Spazio aggiuntivo per l'icona di validazione a destra
                if (ShowValidationIcon && ShouldShowValidationState)
                {
                    // Reserves right-hand room for the icon placed at top-3 right-3 by
                    // GetValidationIconClasses.
                    classBuilder.AddClass("pr-14");
                }

                return classBuilder.Build();
            }
        }

        /// <summary>
        /// While a drag is over an enabled zone, the icon switches to the primary colour.
        /// </summary>
        protected string ComputedIconClass => new CssBuilder()
            .AddClass("mx-auto text-neutral-400 dark:text-neutral-600")
            .AddClass(IconSizeClasses.GetValueOrDefault(Size))
            .AddClass("text-primary-500 dark:text-primary-400", IsDragging && !Disabled && !ReadOnly)
            .Build();

        protected string ComputedFileListClass => new CssBuilder()
            .AddClass("mt-4 space-y-3 w-full")
            .Build();

        protected string ComputedFileItemClass => new CssBuilder()
            .AddClass("flex items-center gap-3 p-3 bg-neutral-50 dark:bg-neutral-800 rounded-lg border border-neutral-200 dark:border-neutral-700 w-full")
            .Build();

        protected string ComputedFileIconClass => new CssBuilder()
            .AddClass("h-12 w-12 rounded flex items-center justify-center bg-neutral-200 dark:bg-neutral-700 text-neutral-600 dark:text-neutral-400")
            .Build();

        protected string ComputedRemoveButtonClass => new CssBuilder()
            .AddClass("flex-shrink-0 p-1 text-neutral-500 dark:text-neutral-400 hover:text-error-600 dark:hover:text-error-500 rounded transition-colors")
            .Build();

        protected string ComputedErrorClass => new CssBuilder()
            .AddClass("mt-2 text-sm text-error-600")
            .Build();

        protected string ComputedHelperClass => new CssBuilder()
            .AddClass("mt-2 text-sm text-neutral-600 dark:text-neutral-400")
            .Build();

        /// <summary>
        /// True gives the success colour and false the error colour; positioning is the same for
        /// both.
        /// </summary>
        protected string GetValidationIconClasses(bool isValid)
        {
            return new CssBuilder()
                .AddClass("absolute top-3 right-3 flex items-center pointer-events-none")
                .AddClass(isValid ? "text-success-600" : "text-error-600")
                .Build();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Runs once: the ids handed to the script refer to elements that exist only after the
            // first render.
            if (!firstRender || JSRuntime is null)
                return;

            try
            {
                // Loads the script from the RalvoVio.UI library's static web assets path.
                _module = await JSRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/RalvoVio.UI/fileupload.js");
                _dotNetHelper = DotNetObjectReference.Create(this);
                _fileUploadInstance = await _module.InvokeAsync<IJSObjectReference>("initializeFileUpload", DropZoneId, InputId, _dotNetHelper);
            }
            catch (Exception ex)
            {
                // If anything fails here, _module or _fileUploadInstance may stay null.
                // TriggerFileInput then does nothing and no drag callbacks arrive.
                Console.WriteLine($"Error initializing FileUpload: {ex.Message}");
            }
        }

        /// <summary>
        /// Order: tell the script instance to dispose, release its reference, then the module, then
        /// the .NET reference. Any exception is swallowed, and the steps after it are skipped.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            try
            {
                if (_fileUploadInstance != null)
                {
                    await _fileUploadInstance.InvokeVoidAsync("dispose");
                    await _fileUploadInstance.DisposeAsync();
                }
                if (_module != null)
                {
                    await _module.DisposeAsync();
                }
                _dotNetHelper?.Dispose();
            }
            catch
            {
                // Ignora errori di disposizione
            }
        }

        [JSInvokable]
        public void OnDragEnter()
        {
            // A disabled or read-only zone gets no drag highlight.
            if (!Disabled && !ReadOnly)
            {
                IsDragging = true;
                StateHasChanged();
            }
        }

        [JSInvokable]
        public void OnDragLeave()
        {
            // Clears without checking state, so a highlight cannot stay stuck after Disabled
            // changes mid-drag.
            IsDragging = false;
            StateHasChanged();
        }

        protected async Task HandleFileSelected(InputFileChangeEventArgs e)
        {
            // Programmatic or stale events are ignored while the control is inactive.
            if (Disabled || ReadOnly)
                return;

            // GetMultipleFiles throws when more files are chosen than this count, so it takes them
            // all and the loop below caps them at MaxFiles.
            var files = e.GetMultipleFiles(int.MaxValue);
            // Gathers both accepted and rejected entries from this selection.
            var newFiles = new List<UploadedFileInfo>();

            // Se non multiple, sostituisci
            if (!Multiple)
            {
                // Clears the parent's own list instance, and every cached thumbnail with it.
                UploadedFiles.Clear();
                _filePreviewUrls.Clear();
            }

            foreach (var file in files)
            {
                // Example: with 3 listed and MaxFiles 5, picking 4 files adds two (3+0 and 3+1 are
                // under 5), then 3+2 reaches 5 and the loop stops.
                if (MaxFiles.HasValue && UploadedFiles.Count + newFiles.Count >= MaxFiles.Value)
                    break;

                // Progress starts at 0. Rejected entries keep it there, and the render shows them
                // a remove button instead.
                var fileInfo = new UploadedFileInfo
                {
                    Name = file.Name,
                    Size = file.Size,
                    ContentType = file.ContentType,
                    LastModified = file.LastModified,
                    BrowserFile = file,
                    UploadProgress = 0
                };

                // Valida dimensione
                if (file.Size > MaxFileSize)
                {
                    // A rejected file stays in the list with this message. It gets no preview and
                    // no progress.
                    fileInfo.ErrorMessage = $"File troppo grande. Max: {FormatFileSize(MaxFileSize)}";
                    newFiles.Add(fileInfo);
                    continue;
                }

                // Valida tipo file
                if (!string.IsNullOrWhiteSpace(Accept) && !IsFileTypeAccepted(file.ContentType, file.Name))
                {
                    // Accept is checked here as well as inside IsFileTypeAccepted, so a blank
                    // Accept skips the call entirely.
                    fileInfo.ErrorMessage = "Tipo di file non supportato";
                    newFiles.Add(fileInfo);
                    continue;
                }

                // Validazione personalizzata
                if (ValidateFile != null)
                {
                    // Awaited file by file, so a slow validator delays the rest of the batch.
                    var isValid = await ValidateFile(file);
                    if (!isValid)
                    {
                        fileInfo.ErrorMessage = "File non valido";
                        newFiles.Add(fileInfo);
                        continue;
                    }
                }

                // Genera preview se richiesto
                if (ShowPreview && IsImageFile(fileInfo))
                {
                    // Awaited before the next file. Preview failures are silent and leave the file
                    // without a thumbnail.
                    await GeneratePreview(fileInfo);
                }

                // Simula upload
                _ = SimulateUploadProgress(fileInfo);
                // The progress task started just above is not awaited. It keeps updating this same
                // fileInfo object after the handler returns.
                newFiles.Add(fileInfo);
            }

            // Appended only after the loop, which is why the cap check adds newFiles.Count to the
            // listed count.
            UploadedFiles.AddRange(newFiles);
            // Raised even when every file was rejected or none was taken, always with the same
            // list instance.
            await UploadedFilesChanged.InvokeAsync(UploadedFiles);
            if (OnFilesSelected.HasDelegate)
            {
                // Receives only this selection's entries, rejected ones included.
                await OnFilesSelected.InvokeAsync(newFiles);
            }
        }

        protected async Task RemoveFile(UploadedFileInfo file)
        {
            if (Disabled || ReadOnly)
                return;

            // Removes the first entry List.Remove matches, then notifies the parent with the same
            // instance.
            UploadedFiles.Remove(file);
            // Previews are keyed by name, so this also drops the thumbnail of any other listed
            // file with the same name.
            if (_filePreviewUrls.ContainsKey(file.Name))
            {
                _filePreviewUrls.Remove(file.Name);
            }
            await UploadedFilesChanged.InvokeAsync(UploadedFiles);
            if (OnFileRemoved.HasDelegate)
            {
                await OnFileRemoved.InvokeAsync(file);
            }
        }

        protected async Task TriggerFileInput()
        {
            // Does nothing when the module failed to load in OnAfterRenderAsync.
            if (Disabled || ReadOnly || _module == null)
                return;

            try
            {
                await _module.InvokeVoidAsync("triggerFileInput", InputId);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error triggering file input: {ex.Message}");
            }
        }

        protected bool IsImageFile(UploadedFileInfo file)
        {
            // A null content type is treated as empty, so the extension checks still apply.
            var contentType = file.ContentType ?? "";
            // Either test is enough: "photo.JPG" with an empty content type counts as an image,
            // matched case-insensitively.
            return contentType.StartsWith("image/") ||
                   file.Name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                   file.Name.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) ||
                   file.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
                   file.Name.EndsWith(".gif", StringComparison.OrdinalIgnoreCase) ||
                   file.Name.EndsWith(".webp", StringComparison.OrdinalIgnoreCase);
        }

        protected bool IsFileTypeAccepted(string contentType, string fileName)
        {
            if (string.IsNullOrWhiteSpace(Accept))
                return true;

            var acceptedTypes = Accept.Split(',').Select(x => x.Trim()).ToList();
            foreach (var acceptedType in acceptedTypes)
            {
                if (acceptedType.EndsWith("/*"))
                {
                    var mimeType = acceptedType.Replace("/*", "");
                    if (contentType.StartsWith(mimeType))
                        return true;
                }
                else if (acceptedType == contentType)
                {
                    return true;
                }
                else if (acceptedType.StartsWith(".") && fileName.EndsWith(acceptedType, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            // Nothing matched, so the file is rejected as an unsupported type.
            return false;
        }

        protected async Task GeneratePreview(UploadedFileInfo file)
        {
            // Entries without a browser file cannot be resized here; they can still show a
            // thumbnail through their Url.
            if (file.BrowserFile == null || JSRuntime == null)
                return;

            try
            {
                // Carica i dati del file come immagine
                var imageFile = await file.BrowserFile.RequestImageFileAsync(
                file.ContentType ?? "image/jpeg",
                200, 200);

                // Leggi i bytes dell'immagine
                var buffer = new byte[imageFile.Size];
                // OpenReadStream's default limit is 512,000 bytes; a larger thumbnail throws and
                // is caught below, so no preview is stored.
                using var stream = imageFile.OpenReadStream();
                // With throwOnEndOfStream false a short stream returns fewer bytes, so only
                // totalRead bytes are encoded.
                var totalRead = await stream.ReadAtLeastAsync(buffer, buffer.Length, throwOnEndOfStream: false);

                // Converti a Base64
                var base64 = Convert.ToBase64String(buffer, 0, totalRead);
                // Uses the resized image's content type, which can differ from the original
                // file's.
                var dataUrl = $"data:{imageFile.ContentType};base64,{base64}";

                // A later file with the same name overwrites this entry.
                _filePreviewUrls[file.Name] = dataUrl;
            }
            catch
            {
            }
        }

        /// <summary>
        /// A file's own Url takes precedence over a generated thumbnail. An empty result means no
        /// img element is rendered.
        /// </summary>
        protected string GetFilePreview(UploadedFileInfo file)
        {
            if (!string.IsNullOrWhiteSpace(file.Url))
                return file.Url;

            return _filePreviewUrls.TryGetValue(file.Name, out var preview) ? preview : string.Empty;
        }

        /// <summary>
        /// Divides by 1024 until under 1024 or at TB. Example: 10,485,760 gives 10240, then 10, so
        /// "10 MB"; 1536 gives "1.5 KB"; 0 gives "0 B".
        /// </summary>
        protected string FormatFileSize(long bytes)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            double len = bytes;
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len /= 1024;
            }
            return $"{len:0.##} {sizes[order]}";
        }

        /// <summary>
        /// Eleven steps, 0 through 100 by 10, each after a 100 ms delay, about 1.1 s in all.
        /// InvokeAsync returns to the renderer's context, because the continuation may resume
        /// elsewhere.
        /// </summary>
        protected async Task SimulateUploadProgress(UploadedFileInfo file)
        {
            for (int i = 0; i <= 100; i += 10)
            {
                await Task.Delay(100);
                file.UploadProgress = i;
                await InvokeAsync(StateHasChanged);
            }
        }

        protected Dictionary<string, object> BuildFileUploadAttributes()
        {
            // The wrapper is exposed as a region, labelled by AriaLabel or else by Label.
            var dict = new Dictionary<string, object>
            {
                ["role"] = "region"
            };

            if (!string.IsNullOrWhiteSpace(AriaLabel))
                dict["aria-label"] = AriaLabel;
            else if (!string.IsNullOrWhiteSpace(Label))
                dict["aria-label"] = Label;

            // Entries from BuildAriaAttributes overwrite any key already set, aria-label included,
            // before MergeAttributes combines them with the rest.
            foreach (var (k, v) in BuildAriaAttributes())
                dict[k] = v;

            return MergeAttributes(dict);
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match elements between renders. The
        /// file list, hint and button sit inside the drop zone, while helper text and the error
        /// stay outside it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ComputedContainerClass);
            builder.AddMultipleAttributes(2, BuildFileUploadAttributes());

            if (!string.IsNullOrWhiteSpace(Label))
            {
                builder.OpenComponent<RalvoVio.UI.Components.Form.Label>(3);
                builder.AddComponentParameter(4, "Text", Label);
                builder.AddComponentParameter(5, "Class", "mb-1.5");
                builder.CloseComponent();
            }

            // The input is hidden; the visible button opens it through the script, and it is
            // disabled whenever the control is disabled or read-only.
            builder.OpenComponent<InputFile>(6);
            builder.AddComponentParameter(7, "id", InputId);
            builder.AddComponentParameter(8, "class", "hidden");
            builder.AddComponentParameter(9, "multiple", Multiple);
            builder.AddComponentParameter(10, "accept", Accept);
            builder.AddComponentParameter(11, "disabled", Disabled || ReadOnly);
            // Every selection, through the hidden input, goes to HandleFileSelected.
            builder.AddComponentParameter(12, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleFileSelected));
            builder.AddComponentReferenceCapture(13, value => InputFileReference = (InputFile)value);
            builder.CloseComponent();

            // The script finds this element by DropZoneId to attach its drag listeners.
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "id", DropZoneId);
            builder.AddAttribute(17, "class", ComputedDropZoneClass);

            // Caller-supplied content replaces the default cloud-arrow icon and its size classes.
            if (UploadIconContent != null)
            {
                builder.AddContent(18, UploadIconContent);
            }
            else
            {
                builder.OpenElement(19, "svg");
                builder.AddAttribute(20, "class", ComputedIconClass);
                builder.AddAttribute(21, "fill", "none");
                builder.AddAttribute(22, "stroke", "currentColor");
                builder.AddAttribute(23, "viewBox", "0 0 24 24");
                builder.AddMarkupContent(24, "<path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M7 16a4 4 0 01-.88-7.903A5 5 0 1115.9 6L16 6a5 5 0 011 9.9M15 13l-3-3m0 0l-3 3m3-3v12\"></path>");
                builder.CloseElement();
            }

            if (!string.IsNullOrWhiteSpace(DropText))
            {
                builder.OpenElement(25, "p");
                builder.AddAttribute(26, "class", "mt-2 mb-3 text-sm text-center text-neutral-600 dark:text-neutral-400");
                builder.AddContent(27, DropText);
                builder.CloseElement();
            }

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "type", "button");
            // Clicking calls TriggerFileInput, which asks the script to open the hidden input by
            // its id.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TriggerFileInput));
            builder.AddAttribute(31, "disabled", Disabled || ReadOnly);
            builder.AddAttribute(32, "class", "w-full inline-flex items-center justify-center gap-2 text-sm px-4 py-2 h-10 border rounded-lg transition-all focus:ring-1 focus:outline-none "
                + (Disabled
                    ? "border-neutral-200 bg-neutral-100 text-neutral-400 cursor-not-allowed dark:border-neutral-800 dark:bg-neutral-900 dark:text-neutral-600"
                    : "border-primary-600 bg-primary-600 text-white hover:bg-primary-700 active:bg-primary-800 focus:ring-primary-500 dark:bg-primary-600 dark:hover:bg-primary-700 dark:active:bg-primary-800"));
            builder.AddMarkupContent(33, "<svg class=\"h-5 w-5\" fill=\"none\" stroke=\"currentColor\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M7 16a4 4 0 01-.88-7.903A5 5 0 1115.9 6L16 6a5 5 0 011 9.9M15 13l-3-3m0 0l-3 3m3-3v12\"></path></svg>");
            builder.OpenElement(34, "span");
            builder.AddContent(35, "Seleziona file");
            builder.CloseElement();
            builder.CloseElement();

            if (!string.IsNullOrWhiteSpace(HintText))
            {
                builder.OpenElement(36, "p");
                builder.AddAttribute(37, "class", "mt-1.5 text-xs text-neutral-500 dark:text-neutral-400");
                builder.AddContent(38, HintText);
                builder.CloseElement();
            }

            // The list renders inside the drop zone, below the hint.
            if (UploadedFiles.Any())
            {
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "mt-3 space-y-2");

                foreach (var file in UploadedFiles)
                {
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "flex items-center gap-2 px-3 py-2 bg-neutral-50 dark:bg-neutral-800 rounded-lg border border-neutral-200 dark:border-neutral-700");

                    // A thumbnail needs previews enabled, an image-like file and a non-empty Url
                    // or cached data URL.
                    var preview = ShowPreview && IsImageFile(file) ? GetFilePreview(file) : string.Empty;
                    if (!string.IsNullOrEmpty(preview))
                    {
                        builder.OpenElement(43, "img");
                        builder.AddAttribute(44, "src", preview);
                        builder.AddAttribute(45, "alt", file.Name);
                        builder.AddAttribute(46, "class", "h-10 w-10 flex-shrink-0 rounded object-cover");
                        builder.CloseElement();
                    }

                    builder.OpenElement(47, "div");
                    builder.AddAttribute(48, "class", "flex-1 min-w-0");
                    builder.OpenElement(49, "p");
                    builder.AddAttribute(50, "class", "text-sm font-medium text-neutral-900 dark:text-neutral-100 truncate");
                    builder.AddContent(51, file.Name);
                    builder.CloseElement();

                    // The file's own error, such as a size or type rejection, shows under its
                    // name.
                    if (!string.IsNullOrWhiteSpace(file.ErrorMessage))
                    {
                        builder.OpenElement(52, "p");
                        builder.AddAttribute(53, "class", "text-xs text-error-600 truncate");
                        builder.AddContent(54, file.ErrorMessage);
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    // While progress is under 100, a percentage shows in place of the remove
                    // button; a file that failed a check never progresses, so it keeps the button.
                    if (ShowProgress && file.UploadProgress < 100 && string.IsNullOrWhiteSpace(file.ErrorMessage))
                    {
                        builder.OpenElement(55, "div");
                        builder.AddAttribute(56, "class", "flex-shrink-0 text-xs text-neutral-500 dark:text-neutral-400");
                        // The value shown changes as the progress task raises renders every 100
                        // ms.
                        builder.AddContent(57, file.UploadProgress);
                        builder.AddMarkupContent(58, "%");
                        builder.CloseElement();
                    }
                    else if (!Disabled && !ReadOnly)
                    {
                        builder.OpenElement(59, "button");
                        builder.AddAttribute(60, "type", "button");
                        builder.AddAttribute(61, "class", "flex-shrink-0 p-1 text-neutral-500 dark:text-neutral-400 hover:text-error-600 dark:hover:text-error-500 rounded transition-colors");
                        // The lambda captures this iteration's file, so each button removes its
                        // own entry.
                        builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveFile(file)));
                        // Keeps the click from bubbling up to the drop zone's listeners.
                        builder.AddEventStopPropagationAttribute(63, "onclick", true);
                        builder.AddMarkupContent(64, "<svg class=\"h-4 w-4\" fill=\"none\" stroke=\"currentColor\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M6 18L18 6M6 6l12 12\"></path></svg>");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // Closes the drop zone, so helper text and the error message render below it.
            builder.CloseElement();

            if (!string.IsNullOrWhiteSpace(HelperText))
            {
                builder.OpenElement(65, "p");
                builder.AddAttribute(66, "class", ComputedHelperClass);
                builder.AddContent(67, HelperText);
                builder.CloseElement();
            }

            // Component-level error, separate from per-file messages; it also drives the error
            // styling through IsInvalid.
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                builder.OpenElement(68, "div");
                builder.AddAttribute(69, "class", ComputedErrorClass);
                builder.AddContent(70, ErrorMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
