/*
 * Owns the local keyboard, mouse and drag-drop hooks and routes their events to the handlers given
 * at construction. Drag-drop is hooked at once when its handler is present. Mouse and keyboard
 * hooks are created on demand, and each is created only while absent, so repeated hook calls add
 * nothing. The lock-input flag is remembered, so hooks created later start with the current value.
 * Dispose, or the finalizer, unhooks everything.
 */
using System;
using GalroLio.Common;

namespace GalroLio.Sd;

public class ServerSystemEvents : IDisposable
{
	private IInternalKeyboardEvents _keyboardEvents;
	private IInternalMouseEvents _mouseEvents;
	private IDragDropFilesEvents _dragDropFilesEvents;

	private readonly MouseEventHandler _mouseEventHandler;
	private readonly KeyboardEventHandler _keyboardEventHandler;
	private readonly DragDropFilesEventHandler _dragDropFilesEventHandler;
	/// <summary>
	/// Remembered so that hooks created after SetLockInput inherit the setting.
	/// </summary>
	private bool _lockInput;
	private bool _disposed;

	public ServerSystemEvents(MouseEventHandler mouseEventHandler, KeyboardEventHandler keyboardEventHandler, DragDropFilesEventHandler dragDropFilesEventHandler)
	{
		_mouseEventHandler = mouseEventHandler;
		_keyboardEventHandler = keyboardEventHandler;
		_dragDropFilesEventHandler = dragDropFilesEventHandler;
		HookDragDropEvents();
	}

	public void HookMouseAndKeyboardEvents(IntPtr hWnd)
	{
		if (_keyboardEvents == null)
		{
			_keyboardEvents = SdOsObjects.NewInternalKeyboardEvents();
			if (_keyboardEventHandler != null)
			{
				_keyboardEvents.KeyboardEventHandler += _keyboardEventHandler;
			}
			_keyboardEvents.DisableLocalInput = _lockInput;
			// The keyboard hook always gets IntPtr.Zero; only the mouse hook uses the hWnd
			// argument.
			_keyboardEvents.Hook(IntPtr.Zero);
		}
		if (_mouseEvents == null)
		{
			_mouseEvents = SdOsObjects.NewInternalMouseEvents();
			if (_mouseEventHandler != null)
			{
				_mouseEvents.MouseEventHandler += _mouseEventHandler;
			}
			_mouseEvents.DisableLocalInput = _lockInput;
			_mouseEvents.Hook(hWnd);
		}
	}

	/// <summary>
	/// Without a handler, no drag-drop object is created and unhooking is skipped.
	/// </summary>
	private void HookDragDropEvents()
	{
		if (_dragDropFilesEventHandler == null)
		{
			return;
		}
		_dragDropFilesEvents = CommonRaOsObjects.NewDragDropFilesEvents();
		_dragDropFilesEvents.DragDropFilesEventHandler += _dragDropFilesEventHandler;
		_dragDropFilesEvents.Hook();
	}

	/// <summary>
	/// The fields are reset to null so that a later HookMouseAndKeyboardEvents call creates fresh
	/// hooks.
	/// </summary>
	public void UnhookMouseAndKeyboardEvents()
	{
		if (_keyboardEvents != null)
        {
	        _keyboardEvents.Unhook();
	        _keyboardEvents = null;
        }
        if (_mouseEvents != null)
        {
	        _mouseEvents.Unhook();
	        _mouseEvents = null;
        }
	}

	private void UnhookDragDropEvents()
	{
		if (_dragDropFilesEvents == null)
		{
			return;
		}
		_dragDropFilesEvents.Unhook();
		_dragDropFilesEvents = null;
	}

	/// <summary>
	/// Updates existing hooks immediately; absent hooks pick the value up when they are created.
	/// </summary>
	public void SetLockInput(bool lockInput)
	{
		_lockInput = lockInput;
		if (_mouseEvents != null)
		{
			_mouseEvents.DisableLocalInput = _lockInput;
		}
		if (_keyboardEvents != null)
		{
			_keyboardEvents.DisableLocalInput = _lockInput;
		}
	}

	#region Dispose

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Unhooks on both the dispose and finalizer paths; the flag makes any repeat call return
	/// early.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (_disposed)
		{
			return;
		}
		_disposed = true;
		UnhookMouseAndKeyboardEvents();
		UnhookDragDropEvents();
	}

	~ServerSystemEvents()
	{
		Dispose(false);
	}

	#endregion
}
