// Places a fixed tooltip span next to its target; CSS shows and hides it on hover.
const GAP = 8;

export function initTooltip(targetElement, tooltipElement, position) {
    const place = () => {
        if (!targetElement || !tooltipElement) return;
        const rect = targetElement.getBoundingClientRect();
        const width = tooltipElement.offsetWidth;
        const height = tooltipElement.offsetHeight;
        let top = rect.bottom + GAP;
        let left = rect.left + (rect.width - width) / 2;
        if (position === "top") {
            top = rect.top - height - GAP;
        } else if (position === "left" || position === "right") {
            top = rect.top + (rect.height - height) / 2;
            left = position === "left" ? rect.left - width - GAP : rect.right + GAP;
        }
        tooltipElement.style.top = `${top}px`;
        tooltipElement.style.left = `${left}px`;
    };

    place();
    targetElement?.addEventListener("mouseenter", place);
    targetElement?.addEventListener("focusin", place);
    window.addEventListener("scroll", place, true);
    window.addEventListener("resize", place);

    return {
        dispose() {
            targetElement?.removeEventListener("mouseenter", place);
            targetElement?.removeEventListener("focusin", place);
            window.removeEventListener("scroll", place, true);
            window.removeEventListener("resize", place);
        }
    };
}
