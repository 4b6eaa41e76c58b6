/*
 * Tests the FileUpload component through bUnit's InputFile support and a mocked fileupload.js
 * module. It covers picking files, drag highlighting, size, type and count limits, image previews,
 * base64 files and removal. Each test works on _files, which is passed as UploadedFiles and is
 * expected to be filled and emptied in place by the component. RenderUpload also turns progress
 * display off and records each OnFilesSelected list in _selections.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using RalvoVio.UI.Components.FileUpload;

namespace RalvoVio.UI.Tests;

public class FileUploadTests : LibraryTestContext
{
    private readonly BunitJSModuleInterop _module;
    private readonly List<UploadedFileInfo> _files = new();
    private readonly List<List<UploadedFileInfo>> _selections = new();

    public FileUploadTests()
    {
        _module = JSInterop.SetupModule("./_content/RalvoVio.UI/fileupload.js");
    }

    private IRenderedComponent<FileUpload> RenderUpload(Action<ComponentParameterCollectionBuilder<FileUpload>>? extra = null)
        => Render<FileUpload>(p =>
        {
            p.Add(x => x.UploadedFiles, _files)
             .Add(x => x.ShowProgress, false)
             .Add(x => x.OnFilesSelected, l => _selections.Add(l));
            extra?.Invoke(p);
        });

    /// <summary>
    /// Feeds these files to the InputFile child as if the user had chosen them.
    /// </summary>
    private static void Upload(IRenderedComponent<FileUpload> cut, params InputFileContent[] files)
        => cut.FindComponent<InputFile>().UploadFiles(files);

    [Fact]
    public async Task Picking_a_file_adds_it_and_dragging_highlights_the_drop_zone()
    {
        var cut = RenderUpload(p => p.Add(x => x.Id, "docs").Add(x => x.DropText, "Drop files here").Add(x => x.HelperText, "PDF only"));

        // initializeFileUpload receives the drop zone's id ("dropzone-" plus Id), the input's id
        // and a reference to the component.
        var init = _module.VerifyInvoke("initializeFileUpload");
        Assert.Equal("dropzone-docs", init.Arguments[0]);
        Assert.Equal("docs", init.Arguments[1]);
        // Exactly one element carries the id "docs", and it is the input.
        Assert.Equal("INPUT", Assert.Single(cut.FindAll("#docs")).TagName);
        var zone = cut.Find("#dropzone-docs");
        Assert.Contains("Drop files here", zone.TextContent);
        Assert.Contains("PDF only", cut.Markup);

        var reference = (DotNetObjectReference<FileUpload>)init.Arguments[2]!;
        // Drag enter and drag leave, called through that reference, add and then remove the
        // border-primary-500 highlight.
        await cut.InvokeAsync(() => reference.Value.OnDragEnter());
        Assert.Contains("border-primary-500", cut.Find("#dropzone-docs").ClassList);
        await cut.InvokeAsync(() => reference.Value.OnDragLeave());
        Assert.DoesNotContain("border-primary-500", cut.Find("#dropzone-docs").ClassList);

        Upload(cut, InputFileContent.CreateFromText("hello", "notes.txt", contentType: "text/plain"));

        var file = Assert.Single(_files);
        Assert.Equal("notes.txt", file.Name);
        Assert.Null(file.ErrorMessage);
        // The same object lands in _files and in the one selection list raised.
        Assert.Same(file, Assert.Single(Assert.Single(_selections)));
        Assert.Contains("notes.txt", cut.Markup);
    }

    [Fact]
    public void Files_too_large_or_of_a_wrong_type_are_listed_with_their_error()
    {
        // MaxFileSize is 10 bytes, and Accept allows image types and the .pdf extension.
        var cut = Render<FileUpload>(p => p.Add(x => x.UploadedFiles, _files).Add(x => x.MaxFileSize, 10).Add(x => x.Accept, "image/*,.pdf"));

        Upload(cut,
            InputFileContent.CreateFromText("far more than ten bytes", "big.pdf", contentType: "application/pdf"),
            InputFileContent.CreateFromText("tiny", "a.txt", contentType: "text/plain"),
            InputFileContent.CreateFromText("ok", "b.pdf", contentType: "application/pdf"));

        // big.pdf exceeds 10 bytes, a.txt is neither an image nor a .pdf, and b.pdf passes; the
        // rejected files stay listed with their messages.
        Assert.Equal(["File troppo grande. Max: 10 B", "Tipo di file non supportato", null], _files.Select(f => f.ErrorMessage));
        Assert.Contains("Tipo di file non supportato", cut.Markup);
        // A rejected file never uploads, so it gets a remove button rather than a stuck "0%".
        Assert.Equal(2, cut.FindAll("button.p-1").Count);
        // The first remove button belongs to big.pdf, so clicking it leaves a.txt and b.pdf.
        cut.FindAll("button.p-1")[0].Click();
        Assert.Equal(["a.txt", "b.pdf"], _files.Select(f => f.Name));
    }

    [Fact]
    public void More_files_than_MaxFiles_keeps_the_first_ones()
    {
        var cut = RenderUpload(p => p.Add(x => x.MaxFiles, 2));

        Upload(cut,
            InputFileContent.CreateFromText("1", "one.txt"),
            InputFileContent.CreateFromText("2", "two.txt"),
            InputFileContent.CreateFromText("3", "three.txt"));

        // With MaxFiles 2 and three files picked, only the first two are kept and reported.
        Assert.Equal(["one.txt", "two.txt"], _files.Select(f => f.Name));
        Assert.Equal(2, Assert.Single(_selections).Count);
    }

    [Fact]
    public void An_image_shows_its_preview()
    {
        // Previews made from picked images need the browser's RequestImageFileAsync, which bUnit's
        // files do not support; a file's own Url takes the same rendering path.
        _files.Add(new UploadedFileInfo { Name = "photo.png", ContentType = "image/png", Url = "/img/photo.png", UploadProgress = 100 });
        _files.Add(new UploadedFileInfo { Name = "notes.txt", ContentType = "text/plain", Url = "/files/notes.txt", UploadProgress = 100 });

        var cut = RenderUpload();

        // Only the image gets an img element; the text file that also has a Url gets none.
        var img = Assert.Single(cut.FindAll("img"));
        Assert.Equal("/img/photo.png", img.GetAttribute("src"));
        Assert.Equal("photo.png", img.GetAttribute("alt"));
    }

    [Fact]
    public async Task FromBase64_gives_the_bytes_back_and_only_an_editable_upload_removes_it()
    {
        var bytes = new byte[] { 1, 2, 3, 250 };
        var info = UploadedFileInfo.FromBase64(Convert.ToBase64String(bytes), "data.bin");
        using var stream = new MemoryStream();
        // FromBase64 decodes into a BrowserFile whose stream gives back the same bytes, and whose
        // Size is the decoded length, 4.
        await info.BrowserFile!.OpenReadStream().CopyToAsync(stream);
        Assert.Equal(bytes, stream.ToArray());
        Assert.Equal(4, info.Size);

        _files.Add(info);
        var readOnly = RenderUpload(p => p.Add(x => x.ReadOnly, true));
        // ReadOnly renders no remove button.
        Assert.Empty(readOnly.FindAll("button[type=button].p-1"));

        UploadedFileInfo? removed = null;
        var cut = RenderUpload(p => p.Add(x => x.OnFileRemoved, f => removed = f));
        // When the upload is editable, remove raises OnFileRemoved with the same object and takes
        // it out of _files.
        cut.Find("button.p-1").Click();
        Assert.Same(info, removed);
        Assert.Empty(_files);
    }
}
