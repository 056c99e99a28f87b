/*
 * Exception with a fixed message saying the application no longer exists.
 */
namespace Client.Core.Error;

public class AppNotFoundException() : Exception("Application no longer exist");
