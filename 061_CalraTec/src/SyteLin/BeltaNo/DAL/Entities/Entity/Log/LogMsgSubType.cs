namespace SyteLin.BeltaNo.DAL.Entities.Entity.Log
{
    using System.Runtime.Serialization;
    using System.CodeDom.Compiler;
    
    
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LogMsgSubType", Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entit" +
        "y.Log")]
    public enum LogMsgSubType : int {
        
        [EnumMemberAttribute()]
        ControllerReload = 197,
        
        [EnumMemberAttribute()]
        DeviceStateChanged = 1,
        
        [EnumMemberAttribute()]
        DriverMethodCall = 2,
        
        [EnumMemberAttribute()]
        ControllerTamperAlarm = 3,
        
        [EnumMemberAttribute()]
        ControllerTamperNorm = 4,
        
        [EnumMemberAttribute()]
        ControllerPowerNorm = 5,
        
        [EnumMemberAttribute()]
        ControllerPowerBackup = 6,
        
        [EnumMemberAttribute()]
        ControllerAccumulatorNorm = 7,
        
        [EnumMemberAttribute()]
        ControllerAccumulatorDischarged = 8,
        
        [EnumMemberAttribute()]
        ControllerPowerChannelShortCircuit = 9,
        
        [EnumMemberAttribute()]
        ControllerPowerChannelEndShortCircuit = 10,
        
        [EnumMemberAttribute()]
        ControllerHardwareFailure = 11,
        
        [EnumMemberAttribute()]
        AccessPointAlarm = 12,
        
        [EnumMemberAttribute()]
        AccessPointBroken = 13,
        
        [EnumMemberAttribute()]
        AccessPointArmedGuard = 14,
        
        [EnumMemberAttribute()]
        AccessPointDisarmedGuard = 15,
        
        [EnumMemberAttribute()]
        AccessPointBlocked = 16,
        
        [EnumMemberAttribute()]
        AccessPointUnblocked = 17,
        
        [EnumMemberAttribute()]
        AccessPointArmGuardDeniedAccess = 18,
        
        [EnumMemberAttribute()]
        AccessPointBlockDeniedAccess = 19,
        
        [EnumMemberAttribute()]
        AccessPointArmGuardDeniedSensor = 20,
        
        [EnumMemberAttribute()]
        AccessPointEmergencyOpened = 21,
        
        [EnumMemberAttribute()]
        AccessPointEmergencyEnd = 22,
        
        [EnumMemberAttribute()]
        AccessPointEmergencyEndDeniedButton = 23,
        
        [EnumMemberAttribute()]
        AccessPointPassDenied = 24,
        
        [EnumMemberAttribute()]
        AccessPointKeyQuery = 25,
        
        [EnumMemberAttribute()]
        AccessPointEntry = 26,
        
        [EnumMemberAttribute()]
        AccessPointExit = 27,
        
        [EnumMemberAttribute()]
        AccessPointExitByCardReceiver = 28,
        
        [EnumMemberAttribute()]
        AccessPointPassUnknown = 29,
        
        [EnumMemberAttribute()]
        AccessPointFirstPersonEntry = 30,
        
        [EnumMemberAttribute()]
        AccessPointFirstPersonExit = 31,
        
        [EnumMemberAttribute()]
        AccessPointFirstPersonExitByCardReceiver = 32,
        
        [EnumMemberAttribute()]
        AccessPointFirstPersonPassUnknown = 33,
        
        [EnumMemberAttribute()]
        AccessPointSecondPersonEntry = 34,
        
        [EnumMemberAttribute()]
        AccessPointSecondPersonExit = 35,
        
        [EnumMemberAttribute()]
        AccessPointSecondPersonExitByCardReceiver = 36,
        
        [EnumMemberAttribute()]
        AccessPointSecondPersonPassUnknown = 37,
        
        [EnumMemberAttribute()]
        AccessPointPassRefused = 38,
        
        [EnumMemberAttribute()]
        AccessPointEnteredPinUnderCompulsion = 39,
        
        [EnumMemberAttribute()]
        AccessPointDoorLeftOpened = 40,
        
        [EnumMemberAttribute()]
        AccessPointDoorLongOpened = 41,
        
        [EnumMemberAttribute()]
        AccessPointDoorLongOpenedEnd = 42,
        
        [EnumMemberAttribute()]
        AccessPointNotReceivedPermissionToPass = 43,
        
        [EnumMemberAttribute()]
        AccessPointButtonPressed = 44,
        
        [EnumMemberAttribute()]
        AccessPointOnGuardDelayStarted = 45,
        
        [EnumMemberAttribute()]
        AccessPointSirenOn = 46,
        
        [EnumMemberAttribute()]
        AccessPointSirenOff = 47,
        
        [EnumMemberAttribute()]
        AccessPointCardReaderTamperAlert = 48,
        
        [EnumMemberAttribute()]
        AccessPointCardReaderTamperNorm = 49,
        
        [EnumMemberAttribute()]
        DriverActivated = 50,
        
        [EnumMemberAttribute()]
        DriverDeactivated = 51,
        
        [EnumMemberAttribute()]
        DeviceOnline = 52,
        
        [EnumMemberAttribute()]
        DeviceOffline = 53,
        
        [EnumMemberAttribute()]
        AccessPointCardReaderContainerFull = 54,
        
        [EnumMemberAttribute()]
        AccessPointEndBroken = 55,
        
        [EnumMemberAttribute()]
        AccessPointAlarmDelayStarted = 56,
        
        [EnumMemberAttribute()]
        AccessPointDoorClosed = 57,
        
        [EnumMemberAttribute()]
        ConverterNotFound = 58,
        
        [EnumMemberAttribute()]
        ConverterNoDevicesOnCanBus = 59,
        
        [EnumMemberAttribute()]
        ConverterOk = 60,
        
        [EnumMemberAttribute()]
        AccessPointArmedGuardByKey = 61,
        
        [EnumMemberAttribute()]
        AccessPointDisarmedGuardByKey = 62,
        
        [EnumMemberAttribute()]
        AccessPointBlockedByKey = 63,
        
        [EnumMemberAttribute()]
        AccessPointUnblockedByKey = 64,
        
        [EnumMemberAttribute()]
        AccessPointArmGuardDeniedSensorByKey = 65,
        
        [EnumMemberAttribute()]
        AccessPointEntryByKey = 66,
        
        [EnumMemberAttribute()]
        AccessPointExitByKey = 67,
        
        [EnumMemberAttribute()]
        AccessPointPassUnknownByKey = 68,
        
        [EnumMemberAttribute()]
        AccessPointPassRefusedByKey = 69,
        
        [EnumMemberAttribute()]
        AccessPointDoorLongOpenedByKey = 70,
        
        [EnumMemberAttribute()]
        AccessPointDoorLongOpenedEndByKey = 71,
        
        [EnumMemberAttribute()]
        AccessPointOnGuardDelayStartedByKey = 72,
        
        [EnumMemberAttribute()]
        AccessPointDoorLeftOpenedByKey = 73,
        
        [EnumMemberAttribute()]
        AccessPointDoorClosedByKey = 74,
        
        [EnumMemberAttribute()]
        AccessPointKeyAppliedEntry = 75,
        
        [EnumMemberAttribute()]
        AccessPointKeyAppliedExit = 76,
        
        [EnumMemberAttribute()]
        GateCarPassDenied = 77,
        
        [EnumMemberAttribute()]
        GateCarKeyAppliedEntry = 78,
        
        [EnumMemberAttribute()]
        GateCarKeyAppliedExit = 79,
        
        [EnumMemberAttribute()]
        GateCarKeyQuery = 80,
        
        [EnumMemberAttribute()]
        GateCarEntry = 81,
        
        [EnumMemberAttribute()]
        GateCarExit = 82,
        
        [EnumMemberAttribute()]
        GateCarExitByCardReceiver = 83,
        
        [EnumMemberAttribute()]
        GateCarPassUnknown = 84,
        
        [EnumMemberAttribute()]
        GateCarEntryByKey = 85,
        
        [EnumMemberAttribute()]
        GateCarExitByKey = 86,
        
        [EnumMemberAttribute()]
        GateCarPassUnknownByKey = 87,
        
        [EnumMemberAttribute()]
        GateCarFirstPersonEntry = 88,
        
        [EnumMemberAttribute()]
        GateCarFirstPersonExit = 89,
        
        [EnumMemberAttribute()]
        GateCarFirstPersonExitByCardReceiver = 90,
        
        [EnumMemberAttribute()]
        GateCarFirstPersonPassUnknown = 91,
        
        [EnumMemberAttribute()]
        GateCarSecondPersonEntry = 92,
        
        [EnumMemberAttribute()]
        GateCarSecondPersonExit = 93,
        
        [EnumMemberAttribute()]
        GateCarSecondPersonExitByCardReceiver = 94,
        
        [EnumMemberAttribute()]
        GateCarSecondPersonPassUnknown = 95,
        
        [EnumMemberAttribute()]
        GateCarPassRefused = 96,
        
        [EnumMemberAttribute()]
        GateCarPassRefusedByKey = 97,
        
        [EnumMemberAttribute()]
        GateCarArrived = 98,
        
        [EnumMemberAttribute()]
        Fire = 99,
        
        [EnumMemberAttribute()]
        AttentionFireWarning = 100,
        
        [EnumMemberAttribute()]
        FireEquipmentFault = 101,
        
        [EnumMemberAttribute()]
        PenetrationAlarm = 102,
        
        [EnumMemberAttribute()]
        TrainBreak = 103,
        
        [EnumMemberAttribute()]
        ElecticNetworkCrash = 104,
        
        [EnumMemberAttribute()]
        ElectricNetworkRestored = 105,
        
        [EnumMemberAttribute()]
        TemperatureIncrease = 106,
        
        [EnumMemberAttribute()]
        NormalTemperature = 107,
        
        [EnumMemberAttribute()]
        InputAlarm = 108,
        
        [EnumMemberAttribute()]
        OutputShortCurcuit = 109,
        
        [EnumMemberAttribute()]
        OutputBreak = 110,
        
        [EnumMemberAttribute()]
        OutputOff = 111,
        
        [EnumMemberAttribute()]
        OutputOn = 112,
        
        [EnumMemberAttribute()]
        OutputRestoration = 113,
        
        [EnumMemberAttribute()]
        OutputStateChanged = 114,
        
        [EnumMemberAttribute()]
        DeviceCaseOpened = 115,
        
        [EnumMemberAttribute()]
        DeviceCaseClosed = 116,
        
        [EnumMemberAttribute()]
        VoiceNotificationOn = 117,
        
        [EnumMemberAttribute()]
        VoiceNotificationOff = 118,
        
        [EnumMemberAttribute()]
        ValveReady = 119,
        
        [EnumMemberAttribute()]
        ValveFault = 120,
        
        [EnumMemberAttribute()]
        ValveError = 121,
        
        [EnumMemberAttribute()]
        ValveRestoration = 122,
        
        [EnumMemberAttribute()]
        TrainParametersError = 123,
        
        [EnumMemberAttribute()]
        TrainOff = 124,
        
        [EnumMemberAttribute()]
        TrainOn = 125,
        
        [EnumMemberAttribute()]
        DPLS1NotConnected = 126,
        
        [EnumMemberAttribute()]
        DPLS2NotConnected = 127,
        
        [EnumMemberAttribute()]
        DPLS1ConnectionRestored = 128,
        
        [EnumMemberAttribute()]
        DPLS2ConnectionRestored = 129,
        
        [EnumMemberAttribute()]
        DPLSShortCircuit = 130,
        
        [EnumMemberAttribute()]
        DPLSCrash = 131,
        
        [EnumMemberAttribute()]
        TrainShortCircuit = 132,
        
        [EnumMemberAttribute()]
        SensorTriggered = 133,
        
        [EnumMemberAttribute()]
        SDUTriggered = 134,
        
        [EnumMemberAttribute()]
        SDUFault = 135,
        
        [EnumMemberAttribute()]
        ConnectionLost = 136,
        
        [EnumMemberAttribute()]
        ConnectionRestored = 137,
        
        [EnumMemberAttribute()]
        PumpOn = 138,
        
        [EnumMemberAttribute()]
        PumpOff = 139,
        
        [EnumMemberAttribute()]
        StartCircuitOperation = 140,
        
        [EnumMemberAttribute()]
        FaultFireFighting = 141,
        
        [EnumMemberAttribute()]
        AutomaticStartDelay = 142,
        
        [EnumMemberAttribute()]
        Extinguishing = 143,
        
        [EnumMemberAttribute()]
        EmergencyASPTStart = 144,
        
        [EnumMemberAttribute()]
        StartAUP = 145,
        
        [EnumMemberAttribute()]
        BlockStartAUP = 146,
        
        [EnumMemberAttribute()]
        AutomaticOn = 147,
        
        [EnumMemberAttribute()]
        AutomaticOff = 148,
        
        [EnumMemberAttribute()]
        StopAUP = 149,
        
        [EnumMemberAttribute()]
        AutomaticTestError = 150,
        
        [EnumMemberAttribute()]
        ManualTest = 151,
        
        [EnumMemberAttribute()]
        PowerCrash = 152,
        
        [EnumMemberAttribute()]
        AKBTestError = 153,
        
        [EnumMemberAttribute()]
        AKBDischarged = 154,
        
        [EnumMemberAttribute()]
        BatteryFault = 155,
        
        [EnumMemberAttribute()]
        RIPChargerFault = 156,
        
        [EnumMemberAttribute()]
        RIPOverload = 157,
        
        [EnumMemberAttribute()]
        RIPNotOverload = 158,
        
        [EnumMemberAttribute()]
        RIPChargerRestoration = 159,
        
        [EnumMemberAttribute()]
        PowerRestoration = 160,
        
        [EnumMemberAttribute()]
        BatteryRestoration = 161,
        
        [EnumMemberAttribute()]
        RIPOff = 162,
        
        [EnumMemberAttribute()]
        RIPOn = 163,
        
        [EnumMemberAttribute()]
        DeviceRestart = 164,
        
        [EnumMemberAttribute()]
        NeedMaintenance = 165,
        
        [EnumMemberAttribute()]
        RS485Off = 166,
        
        [EnumMemberAttribute()]
        RS485Restored = 167,
        
        [EnumMemberAttribute()]
        TrainDisturbance = 168,
        
        [EnumMemberAttribute()]
        TrainRestoration = 169,
        
        [EnumMemberAttribute()]
        StopTrainAlarm = 170,
        
        [EnumMemberAttribute()]
        TrainDisarmed = 171,
        
        [EnumMemberAttribute()]
        ThermometerRestoration = 172,
        
        [EnumMemberAttribute()]
        AlarmWaterLevelIncrease = 173,
        
        [EnumMemberAttribute()]
        AlarmWaterLevelDecrease = 174,
        
        [EnumMemberAttribute()]
        WaterLevelIncrease = 175,
        
        [EnumMemberAttribute()]
        NormalWaterLevel = 176,
        
        [EnumMemberAttribute()]
        WaterLevelDecrease = 177,
        
        [EnumMemberAttribute()]
        SilentAlarm = 178,
        
        [EnumMemberAttribute()]
        DPLSRestoration = 179,
        
        [EnumMemberAttribute()]
        FireEquipmentNormRestoration = 180,
        
        [EnumMemberAttribute()]
        LowTemperature = 181,
        
        [EnumMemberAttribute()]
        UnknownDevice = 182,
        
        [EnumMemberAttribute()]
        ControlRestoration = 183,
        
        [EnumMemberAttribute()]
        TrainOnDelay = 184,
        
        [EnumMemberAttribute()]
        TrainArmed = 185,
        
        [EnumMemberAttribute()]
        Identification = 186,
        
        [EnumMemberAttribute()]
        TechTrainRestoration = 187,
        
        [EnumMemberAttribute()]
        TechTrainDisturbance = 188,
        
        [EnumMemberAttribute()]
        ThermometerFault = 189,
        
        [EnumMemberAttribute()]
        TechTrainDisturbance2 = 190,
        
        [EnumMemberAttribute()]
        FailedTrainOn = 191,
        
        [EnumMemberAttribute()]
        InnerZoneRestored = 192,
        
        [EnumMemberAttribute()]
        DepartmentArmed = 193,
        
        [EnumMemberAttribute()]
        DepartmentDisarmed = 194,
        
        [EnumMemberAttribute()]
        OrionRelayOn = 195,
        
        [EnumMemberAttribute()]
        OrionRelayOff = 196,
        
        [EnumMemberAttribute()]
        AccessPointEmegancyExitButton = 199,
        
        [EnumMemberAttribute()]
        AccessPointEmegancyExitButtonEnd = 200,
        
        [EnumMemberAttribute()]
        DoorOpenDenied = 201,
        
        [EnumMemberAttribute()]
        DoorOpen = 202,
        
        [EnumMemberAttribute()]
        InvalidDoorNumber = 203,
        
        [EnumMemberAttribute()]
        CommunicationModuleRestored = 204,
        
        [EnumMemberAttribute()]
        NewModule = 205,
        
        [EnumMemberAttribute()]
        NoCommunicationModule = 206,
        
        [EnumMemberAttribute()]
        ImpossibleKeyOperation = 207,
        
        [EnumMemberAttribute()]
        ImpossibleOpenDoor = 208,
        
        [EnumMemberAttribute()]
        BreathalyzerCheckSuccessful = 209,
        
        [EnumMemberAttribute()]
        VerificationTimeExpired = 210,
        
        [EnumMemberAttribute()]
        TimeIntervalProhibition = 211,
        
        [EnumMemberAttribute()]
        DataAuthenticationError = 212,
        
        [EnumMemberAttribute()]
        CardAuthorizationError = 213,
        
        [EnumMemberAttribute()]
        EnabledOperatorControl = 214,
        
        [EnumMemberAttribute()]
        DisabledOperatorControl = 215,
        
        [EnumMemberAttribute()]
        ReaderTamperAlert = 216,
        
        [EnumMemberAttribute()]
        ReaderTamperNorm = 217,
    }
}
