/*
 * Error severity levels, with Error as the only value defined.
 */
namespace Contracts.Enums;

public enum ErrorLevel { Error }
