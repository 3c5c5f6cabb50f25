// Shader/Circle: blank placeholder shader for the engine stand-in (content ignored).
