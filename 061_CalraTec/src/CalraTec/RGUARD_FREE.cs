namespace CalraTec
{
    using System;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GeEmployeesViewMetadataResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GeEmployeesViewMetadataResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.ACS.Employees")]
        public CalraTec.EmployeeViewFieldMetadata[] GeEmployeesViewMetadataResult;
        
        public GeEmployeesViewMetadataResponse()
        {
        }
        
        public GeEmployeesViewMetadataResponse(CalraTec.EmployeeViewFieldMetadata[] GeEmployeesViewMetadataResult)
        {
            this.GeEmployeesViewMetadataResult = GeEmployeesViewMetadataResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeeIDsByTableNumbers", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeeIDsByTableNumbersRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
        public int[] tableNumbers;
        
        public GetAcsEmployeeIDsByTableNumbersRequest()
        {
        }
        
        public GetAcsEmployeeIDsByTableNumbersRequest(int[] tableNumbers)
        {
            this.tableNumbers = tableNumbers;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeesDocuments", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeesDocumentsRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string id;
        
        public GetAcsEmployeesDocumentsRequest()
        {
        }
        
        public GetAcsEmployeesDocumentsRequest(string id)
        {
            this.id = id;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhotoInfos", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoInfosRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public bool includeRemovedEmployees;
        
        public GetAcsEmployeePhotoInfosRequest()
        {
        }
        
        public GetAcsEmployeePhotoInfosRequest(bool includeRemovedEmployees)
        {
            this.includeRemovedEmployees = includeRemovedEmployees;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhotoInfosResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoInfosResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.ACS.Employees")]
        public CalraTec.AcsEmployeePhotosInfo[] GetAcsEmployeePhotoInfosResult;
        
        public GetAcsEmployeePhotoInfosResponse()
        {
        }
        
        public GetAcsEmployeePhotoInfosResponse(CalraTec.AcsEmployeePhotosInfo[] GetAcsEmployeePhotoInfosResult)
        {
            this.GetAcsEmployeePhotoInfosResult = GetAcsEmployeePhotoInfosResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhoto", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string employeeId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public int photoNumber;
        
        public GetAcsEmployeePhotoRequest()
        {
        }
        
        public GetAcsEmployeePhotoRequest(string employeeId, int photoNumber)
        {
            this.employeeId = employeeId;
            this.photoNumber = photoNumber;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhotoResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] GetAcsEmployeePhotoResult;
        
        public GetAcsEmployeePhotoResponse()
        {
        }
        
        public GetAcsEmployeePhotoResponse(byte[] GetAcsEmployeePhotoResult)
        {
            this.GetAcsEmployeePhotoResult = GetAcsEmployeePhotoResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhotoByType", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoByTypeRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string employeeId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public int photoNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=2)]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.EmployeeImageType imageType;
        
        public GetAcsEmployeePhotoByTypeRequest()
        {
        }
        
        public GetAcsEmployeePhotoByTypeRequest(string employeeId, int photoNumber, SyteLin.BeltaNo.DAL.Entities.Entity.ACS.Employees.EmployeeImageType imageType)
        {
            this.employeeId = employeeId;
            this.photoNumber = photoNumber;
            this.imageType = imageType;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsEmployeePhotoByTypeResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsEmployeePhotoByTypeResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] GetAcsEmployeePhotoByTypeResult;
        
        public GetAcsEmployeePhotoByTypeResponse()
        {
        }
        
        public GetAcsEmployeePhotoByTypeResponse(byte[] GetAcsEmployeePhotoByTypeResult)
        {
            this.GetAcsEmployeePhotoByTypeResult = GetAcsEmployeePhotoByTypeResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEmployeesByAccessLevel", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetEmployeesByAccessLevelRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string accessLevelId;
        
        public GetEmployeesByAccessLevelRequest()
        {
        }
        
        public GetEmployeesByAccessLevelRequest(string accessLevelId)
        {
            this.accessLevelId = accessLevelId;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEmployeesByAccessLevelResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetEmployeesByAccessLevelResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.ACS.Employees")]
        public CalraTec.EmployeeShortInfo[] GetEmployeesByAccessLevelResult;
        
        public GetEmployeesByAccessLevelResponse()
        {
        }
        
        public GetEmployeesByAccessLevelResponse(CalraTec.EmployeeShortInfo[] GetEmployeesByAccessLevelResult)
        {
            this.GetEmployeesByAccessLevelResult = GetEmployeesByAccessLevelResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsKeysForEmployee", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsKeysForEmployeeRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string employeeId;
        
        public GetAcsKeysForEmployeeRequest()
        {
        }
        
        public GetAcsKeysForEmployeeRequest(string employeeId)
        {
            this.employeeId = employeeId;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAcsKeysForEmployeeResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAcsKeysForEmployeeResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.ACS.AcsKeys")]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo[] GetAcsKeysForEmployeeResult;
        
        public GetAcsKeysForEmployeeResponse()
        {
        }
        
        public GetAcsKeysForEmployeeResponse(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo[] GetAcsKeysForEmployeeResult)
        {
            this.GetAcsKeysForEmployeeResult = GetAcsKeysForEmployeeResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAssignedAcsKeyByKeyNumber", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAssignedAcsKeyByKeyNumberRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public long keyNumber;
        
        public GetAssignedAcsKeyByKeyNumberRequest()
        {
        }
        
        public GetAssignedAcsKeyByKeyNumberRequest(long keyNumber)
        {
            this.keyNumber = keyNumber;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAssignedAcsKeyByKeyNumberResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetAssignedAcsKeyByKeyNumberResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo GetAssignedAcsKeyByKeyNumberResult;
        
        public GetAssignedAcsKeyByKeyNumberResponse()
        {
        }
        
        public GetAssignedAcsKeyByKeyNumberResponse(SyteLin.BeltaNo.DAL.Entities.Entity.ACS.AcsKeys.AcsKeyInfo GetAssignedAcsKeyByKeyNumberResult)
        {
            this.GetAssignedAcsKeyByKeyNumberResult = GetAssignedAcsKeyByKeyNumberResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWorkTimeTable", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetWorkTimeTableRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string workScheduleId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public System.DateTime filterDateTime;
        
        public GetWorkTimeTableRequest()
        {
        }
        
        public GetWorkTimeTableRequest(string workScheduleId, System.DateTime filterDateTime)
        {
            this.workScheduleId = workScheduleId;
            this.filterDateTime = filterDateTime;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWorkTimeTableResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetWorkTimeTableResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.TimeTracking")]
        public CalraTec.WorkTimetableSlimInfo[] GetWorkTimeTableResult;
        
        public GetWorkTimeTableResponse()
        {
        }
        
        public GetWorkTimeTableResponse(CalraTec.WorkTimetableSlimInfo[] GetWorkTimeTableResult)
        {
            this.GetWorkTimeTableResult = GetWorkTimeTableResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEmployeeTimeTable", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetEmployeeTimeTableRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string employeeId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=1)]
        public System.DateTime filterDateTime;
        
        public GetEmployeeTimeTableRequest()
        {
        }
        
        public GetEmployeeTimeTableRequest(string employeeId, System.DateTime filterDateTime)
        {
            this.employeeId = employeeId;
            this.filterDateTime = filterDateTime;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetEmployeeTimeTableResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetEmployeeTimeTableResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.TimeTracking")]
        public CalraTec.WorkTimetableSlimInfo[] GetEmployeeTimeTableResult;
        
        public GetEmployeeTimeTableResponse()
        {
        }
        
        public GetEmployeeTimeTableResponse(CalraTec.WorkTimetableSlimInfo[] GetEmployeeTimeTableResult)
        {
            this.GetEmployeeTimeTableResult = GetEmployeeTimeTableResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetDayTypesSlimInfo", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetDayTypesSlimInfoRequest
    {
        
        public GetDayTypesSlimInfoRequest()
        {
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWorkZonesSlimInfoResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetWorkZonesSlimInfoResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.En" +
            "tity.TimeTracking")]
        public SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] GetWorkZonesSlimInfoResult;
        
        public GetWorkZonesSlimInfoResponse()
        {
        }
        
        public GetWorkZonesSlimInfoResponse(SyteLin.BeltaNo.DAL.Entities.Entity.TimeTracking.WorkZoneSlimInfo[] GetWorkZonesSlimInfoResult)
        {
            this.GetWorkZonesSlimInfoResult = GetWorkZonesSlimInfoResult;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetWorkZonesAccessPoints", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetWorkZonesAccessPointsRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.beltanosecurity.ru", Order=0)]
        public string workZoneId;
        
        public GetWorkZonesAccessPointsRequest()
        {
        }
        
        public GetWorkZonesAccessPointsRequest(string workZoneId)
        {
            this.workZoneId = workZoneId;
        }
    }
}
