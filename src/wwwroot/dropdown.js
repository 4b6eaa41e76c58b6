// Positioning, click-outside and focus helpers for Dropdown, DropdownValue and the pickers.
const clickOutsideListeners = new Map();
let nextListenerId = 0;

// Returns the viewport point the menu is anchored to for a DropdownPlacement name
// ("BottomStart", "TopEnd", "LeftStart", ...), and the trigger's width.
export function calculateDropdownPosition(triggerElement, placement) {
    const rect = triggerElement.getBoundingClientRect();
    const side = String(placement ?? "BottomStart");
    const atEnd = side.endsWith("End");
    let top = rect.bottom;
    let left = atEnd ? rect.right : rect.left;
    if (side.startsWith("Top")) {
        top = rect.top;
    } else if (side.startsWith("Left") || side.startsWith("Right")) {
        top = atEnd ? rect.bottom : rect.top;
        left = side.startsWith("Left") ? rect.left : rect.right;
    }
    return { top, left, width: rect.width };
}

export function calculatePickerPosition(containerElement) {
    const rect = containerElement.getBoundingClientRect();
    return { top: rect.bottom, left: rect.left, width: rect.width };
}

// Capture phase: the check runs before a press inside can re-render its target away.
export function addClickOutsideListener(element, dotNetRef, methodName) {
    const id = String(++nextListenerId);
    const handler = (event) => {
        if (element && !element.contains(event.target)) {
            dotNetRef.invokeMethodAsync(methodName).catch(() => { });
        }
    };
    document.addEventListener("pointerdown", handler, true);
    clickOutsideListeners.set(id, handler);
    return id;
}

export function removeClickOutsideListener(id) {
    const handler = clickOutsideListeners.get(id);
    if (handler) {
        document.removeEventListener("pointerdown", handler, true);
        clickOutsideListeners.delete(id);
    }
}

export function focusElement(element) {
    element?.focus();
}
