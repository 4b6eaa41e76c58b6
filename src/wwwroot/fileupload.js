// Drag and drop for FileUpload: dropped files go to the hidden <input type=file>, so Blazor's
// InputFile delivers them like picked ones.
export function initializeFileUpload(dropZoneId, inputId, dotNetRef) {
    const zone = document.getElementById(dropZoneId);
    if (!zone) return { dispose() { } };
    let dragging = false;

    const onDragOver = (event) => {
        event.preventDefault();
        if (!dragging) {
            dragging = true;
            dotNetRef.invokeMethodAsync("OnDragEnter");
        }
    };
    const onDragLeave = (event) => {
        if (event.type === "dragleave" && zone.contains(event.relatedTarget)) return;
        dragging = false;
        dotNetRef.invokeMethodAsync("OnDragLeave");
    };
    const onDrop = (event) => {
        event.preventDefault();
        onDragLeave(event);
        const input = document.getElementById(inputId);
        if (input && event.dataTransfer?.files?.length) {
            input.files = event.dataTransfer.files;
            input.dispatchEvent(new Event("change", { bubbles: true }));
        }
    };

    zone.addEventListener("dragenter", onDragOver);
    zone.addEventListener("dragover", onDragOver);
    zone.addEventListener("dragleave", onDragLeave);
    zone.addEventListener("drop", onDrop);

    return {
        dispose() {
            zone.removeEventListener("dragenter", onDragOver);
            zone.removeEventListener("dragover", onDragOver);
            zone.removeEventListener("dragleave", onDragLeave);
            zone.removeEventListener("drop", onDrop);
        }
    };
}

export function triggerFileInput(inputId) {
    document.getElementById(inputId)?.click();
}
