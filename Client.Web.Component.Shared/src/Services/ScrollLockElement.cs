/*
 * Names the two document elements a scroll lock can target: html and body.
 */
using Microsoft.JSInterop;

namespace Client.Web.Component.Shared.Services;

public enum ScrollLockElement
{
    Html,
    Body,
}
