/*
 * A debug log entry stored as a MongoDB.Entities document. The injecting constructor records the
 * controller's Kasse and the current user, Date is taken when the object is created, and Debug
 * saves the entry to the default database.
 */
using Contracts.Controllers;
using Contracts.ContentServices.Authentication;
using DomainClasses.Interfaces;
using DomainClasses.Models;
using MongoDB.Entities;
using System;
using System.Threading.Tasks;

namespace Contracts.Services;
public class DebugMessage : Entity, IDebug
{
    private readonly IController appController;
    private readonly IAuthenticationService authenticationService;
    private DateTime date = DateTime.Now;
    private int kasse;

    /// <summary>
    /// Leaves Kasse at 0 and User null; the stored values are then filled through the properties.
    /// </summary>
    public DebugMessage()
    {
    }

    public DebugMessage(IController appController, IAuthenticationService authenticationService)
    {
        this.appController = appController;
        this.authenticationService = authenticationService;
        kasse = this.appController.Kasse;
        User = authenticationService.CurrentUser;
    }

    public DateTime Date { get => date; set => date = value; }
    public string Message { get; set; }
    public object MessageDetails { get; set; }
    public string StackTrace { get; set; }
    public User User { get; set; }

    public async Task Debug()
    {
        await DB.Default.SaveAsync(this);
    }

    public int Kasse { get => kasse; set => kasse = value; }
}
