<%@ Application Inherits="VelneVel.MvcApplication" Language="C#" %>
