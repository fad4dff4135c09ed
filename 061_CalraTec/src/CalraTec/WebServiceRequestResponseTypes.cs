namespace CalraTec
{
  using System;

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetLastEventByDeviceIDs", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetLastEventByDeviceIDsRequest
  {
    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgTypes", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgSubTypes", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="deviceIDs", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public string[] deviceIDs;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectIDs", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public string[] subjectIDs;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectType", Namespace="http://www.beltanosecurity.ru", Order=4)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType;

    public GetLastEventByDeviceIDsRequest()
    {
    }
    
    public GetLastEventByDeviceIDsRequest(SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes, string[] deviceIDs, string[] subjectIDs, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType)
    {
      this.msgTypes = msgTypes;
      this.msgSubTypes = msgSubTypes;
      this.deviceIDs = deviceIDs;
      this.subjectIDs = subjectIDs;
      this.subjectType = subjectType;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetLastEventByDeviceIDsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetLastEventByDeviceIDsResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLastEventByDeviceIDsResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogData GetLastEventByDeviceIDsResult;
    
    public GetLastEventByDeviceIDsResponse()
    {
    }
    
    public GetLastEventByDeviceIDsResponse(SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogData GetLastEventByDeviceIDsResult)
    {
      this.GetLastEventByDeviceIDsResult = GetLastEventByDeviceIDsResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetEventsByDeviceTypes", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetEventsByDeviceTypesRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="fromMessageId", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public long fromMessageId;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="fromDateTime", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public System.DateTime fromDateTime;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="toDateTime", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public System.DateTime toDateTime;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgTypes", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgSubTypes", Namespace="http://www.beltanosecurity.ru", Order=4)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="deviceTypes", Namespace="http://www.beltanosecurity.ru", Order=5)]
    public string[] deviceTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectIDs", Namespace="http://www.beltanosecurity.ru", Order=6)]
    public string[] subjectIDs;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectType", Namespace="http://www.beltanosecurity.ru", Order=7)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageNumber", Namespace="http://www.beltanosecurity.ru", Order=8)]
    public int pageNumber;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageSize", Namespace="http://www.beltanosecurity.ru", Order=9)]
    public int pageSize;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortedColumn", Namespace="http://www.beltanosecurity.ru", Order=10)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageSortedColumn sortedColumn;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortOrder", Namespace="http://www.beltanosecurity.ru", Order=11)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder;
    
    public GetEventsByDeviceTypesRequest()
    {
    }
    
    public GetEventsByDeviceTypesRequest(long fromMessageId, System.DateTime fromDateTime, System.DateTime toDateTime, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes, string[] deviceTypes, string[] subjectIDs, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType, int pageNumber, int pageSize, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMessageSortedColumn sortedColumn, SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder)
    {
      this.fromMessageId = fromMessageId;
      this.fromDateTime = fromDateTime;
      this.toDateTime = toDateTime;
      this.msgTypes = msgTypes;
      this.msgSubTypes = msgSubTypes;
      this.deviceTypes = deviceTypes;
      this.subjectIDs = subjectIDs;
      this.subjectType = subjectType;
      this.pageNumber = pageNumber;
      this.pageSize = pageSize;
      this.sortedColumn = sortedColumn;
      this.sortOrder = sortOrder;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetEventsByDeviceTypesResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetEventsByDeviceTypesResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventsByDeviceTypesResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogData GetEventsByDeviceTypesResult;
    
    public GetEventsByDeviceTypesResponse()
    {
    }
    
    public GetEventsByDeviceTypesResponse(SyteLin.BeltaNo.DAL.Entities.Entity.Event.LogData GetEventsByDeviceTypesResult)
    {
      this.GetEventsByDeviceTypesResult = GetEventsByDeviceTypesResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetLastEventByDeviceTypes", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetLastEventByDeviceTypesRequest
  {
    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgTypes", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Lo" +
      "g", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="msgSubTypes", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays")]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="deviceTypes", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public string[] deviceTypes;

    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute("guid", Namespace="http://schemas.microsoft.com/2003/10/Serialization/Arrays", IsNullable=false)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectIDs", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public string[] subjectIDs;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="subjectType", Namespace="http://www.beltanosecurity.ru", Order=4)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType;
    
    public GetLastEventByDeviceTypesRequest()
    {
    }
    
    public GetLastEventByDeviceTypesRequest(SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgType[] msgTypes, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogMsgSubType[] msgSubTypes, string[] deviceTypes, string[] subjectIDs, SyteLin.BeltaNo.DAL.Entities.Entity.Log.LogSubjectType subjectType)
    {
      this.msgTypes = msgTypes;
      this.msgSubTypes = msgSubTypes;
      this.deviceTypes = deviceTypes;
      this.subjectIDs = subjectIDs;
      this.subjectType = subjectType;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUserResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUser GetUserResult;

    public GetUserResponse()
    {
    }

    public GetUserResponse(CalraTec.LUser GetUserResult)
    {
      this.GetUserResult = GetUserResult;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetOperator", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetOperatorRequest
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="login", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public string login;

    public GetOperatorRequest()
    {
    }

    public GetOperatorRequest(string login)
    {
      this.login = login;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetOperatorResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetOperatorResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetOperatorResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUser GetOperatorResult;
    
    public GetOperatorResponse()
    {
    }
    
    public GetOperatorResponse(CalraTec.LUser GetOperatorResult)
    {
      this.GetOperatorResult = GetOperatorResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsers", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUsersRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageNumber", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public int pageNumber;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageSize", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public int pageSize;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortedColumn", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserSortedColumn sortedColumn;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortOrder", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder;

    public GetUsersRequest()
    {
    }

    public GetUsersRequest(int pageNumber, int pageSize, SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserSortedColumn sortedColumn, SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder)
    {
      this.pageNumber = pageNumber;
      this.pageSize = pageSize;
      this.sortedColumn = sortedColumn;
      this.sortOrder = sortOrder;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUsersResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUsersResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUsersData GetUsersResult;
    
    public GetUsersResponse()
    {
    }
    
    public GetUsersResponse(CalraTec.LUsersData GetUsersResult)
    {
      this.GetUsersResult = GetUsersResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserGroup", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserGroupRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="id", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public string id;

    public GetUserGroupRequest()
    {
    }

    public GetUserGroupRequest(string id)
    {
      this.id = id;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserGroups", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserGroupsRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageNumber", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public int pageNumber;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageSize", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public int pageSize;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortedColumn", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserGroupSortedColumn sortedColumn;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortOrder", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder;

    public GetUserGroupsRequest()
    {
    }

    public GetUserGroupsRequest(int pageNumber, int pageSize, SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserGroupSortedColumn sortedColumn, SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder)
    {
      this.pageNumber = pageNumber;
      this.pageSize = pageSize;
      this.sortedColumn = sortedColumn;
      this.sortOrder = sortOrder;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserGroupsResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserGroupsResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUserGroupsResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUserGroupsData GetUserGroupsResult;
    
    public GetUserGroupsResponse()
    {
    }
    
    public GetUserGroupsResponse(CalraTec.LUserGroupsData GetUserGroupsResult)
    {
      this.GetUserGroupsResult = GetUserGroupsResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserGroupsByUserID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserGroupsByUserIDRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="userID", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public string userID;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageNumber", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public int pageNumber;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageSize", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public int pageSize;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortedColumn", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserGroupSortedColumn sortedColumn;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortOrder", Namespace="http://www.beltanosecurity.ru", Order=4)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder;

    public GetUserGroupsByUserIDRequest()
    {
    }

    public GetUserGroupsByUserIDRequest(string userID, int pageNumber, int pageSize, SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserGroupSortedColumn sortedColumn, SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder)
    {
      this.userID = userID;
      this.pageNumber = pageNumber;
      this.pageSize = pageSize;
      this.sortedColumn = sortedColumn;
      this.sortOrder = sortOrder;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUserGroupsByUserIDResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUserGroupsByUserIDResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUserGroupsByUserIDResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUserGroupsData GetUserGroupsByUserIDResult;
    
    public GetUserGroupsByUserIDResponse()
    {
    }
    
    public GetUserGroupsByUserIDResponse(CalraTec.LUserGroupsData GetUserGroupsByUserIDResult)
    {
      this.GetUserGroupsByUserIDResult = GetUserGroupsByUserIDResult;
    }
  }
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersByUserGroupID", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUsersByUserGroupIDRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="userGroupID", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public string userGroupID;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageNumber", Namespace="http://www.beltanosecurity.ru", Order=1)]
    public int pageNumber;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="pageSize", Namespace="http://www.beltanosecurity.ru", Order=2)]
    public int pageSize;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortedColumn", Namespace="http://www.beltanosecurity.ru", Order=3)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserSortedColumn sortedColumn;

    [System.ServiceModel.MessageBodyMemberAttribute(Name="sortOrder", Namespace="http://www.beltanosecurity.ru", Order=4)]
    public SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder;

    public GetUsersByUserGroupIDRequest()
    {
    }

    public GetUsersByUserGroupIDRequest(string userGroupID, int pageNumber, int pageSize, SyteLin.BeltaNo.DAL.Entities.Entity.Security.UserSortedColumn sortedColumn, SyteLin.BeltaNo.DAL.Entities.Entity.Main.SortOrder sortOrder)
    {
      this.userGroupID = userGroupID;
      this.pageNumber = pageNumber;
      this.pageSize = pageSize;
      this.sortedColumn = sortedColumn;
      this.sortOrder = sortOrder;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetUsersByUserGroupIDResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetUsersByUserGroupIDResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetUsersByUserGroupIDResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.LUsersData GetUsersByUserGroupIDResult;

    public GetUsersByUserGroupIDResponse()
    {
    }

    public GetUsersByUserGroupIDResponse(CalraTec.LUsersData GetUsersByUserGroupIDResult)
    {
      this.GetUsersByUserGroupIDResult = GetUsersByUserGroupIDResult;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetClaimResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetClaimResponse
  {
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetClaimResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.ClaimInfo GetClaimResult;

    public GetClaimResponse()
    {
    }

    public GetClaimResponse(CalraTec.ClaimInfo GetClaimResult)
    {
      this.GetClaimResult = GetClaimResult;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetClaimsForUserGroup", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetClaimsForUserGroupRequest
  {
    [System.ServiceModel.MessageBodyMemberAttribute(Name="userGroupId", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public string userGroupId;

    public GetClaimsForUserGroupRequest()
    {
    }

    public GetClaimsForUserGroupRequest(string userGroupId)
    {
      this.userGroupId = userGroupId;
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  [System.ServiceModel.MessageContractAttribute(WrapperName="GetClaimsForUserGroupResponse", WrapperNamespace="http://www.beltanosecurity.ru", IsWrapped=true)]
  public class GetClaimsForUserGroupResponse
  {
    [System.Xml.Serialization.XmlArrayAttribute(IsNullable=true)]
    [System.Xml.Serialization.XmlArrayItemAttribute(Namespace="http://schemas.datacontract.org/2004/07/SyteLin.BeltaNo.DAL.Entities.Entity.Se" +
      "curity")]
    [System.ServiceModel.MessageBodyMemberAttribute(Name="GetClaimsForUserGroupResult", Namespace="http://www.beltanosecurity.ru", Order=0)]
    public CalraTec.ClaimInfo[] GetClaimsForUserGroupResult;

    public GetClaimsForUserGroupResponse()
    {
    }

    public GetClaimsForUserGroupResponse(CalraTec.ClaimInfo[] GetClaimsForUserGroupResult)
    {
      this.GetClaimsForUserGroupResult = GetClaimsForUserGroupResult;
    }
  }
}
