/*
 * Application-wide state shared through one object: configuration root, license key and country
 * code, software version, the main thread and window, the active card-event receiver, the terminal
 * service, an address, file paths, a baud rate and millisecond timing values. Key is read-only;
 * every other member can be set by any holder, so whoever holds the controller can replace the
 * terminal service or active view model for all other users of it.
 */
using Contracts.Contents;
using Contracts.Services;
using DomainClasses.Models;
using Microsoft.Extensions.Configuration;
using System.Threading;
using System.Windows;

namespace Contracts.Controllers
{
    public interface IController
    {
        IConfigurationRoot ConfigurationRoot { set; get; }
        string CountryCode { set; get; }
        string LicenseKey { get; set; }
        int Key { get; }
        string SoftwareVersion { set; get; }
        Thread MainThread { get; set; }
        Window MainContext { get; set; }
        ICardEvents ActiveViewModel { get; set; }
        ITerminalService TerminalService { get; set; }
        string ReceiptPath { get; set; }
        Address Address { get; set; }
        int Kasse { get; set; }
        string DbPath { get; set; }
        int Baudrate { get; set; }
        int TimeMs { get; set; }
        int MaxDelayMs { get; set; }
    }
}
