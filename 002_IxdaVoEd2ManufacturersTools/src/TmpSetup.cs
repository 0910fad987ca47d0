namespace IxdaVo.Ed2_ManufacturersTools { public class FormGenSetupFile : FormGenFileBase { } }
